namespace Depiction.API.Entity
{
    /// <summary>What a notification dialog that returns a result shows.</summary>
    public class SendNotificationDialogAndGetResultParams
    {
    }
}
