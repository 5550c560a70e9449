namespace Depiction.API.ValueObject
{
    /// <summary>One entry of a file dialog's type list, such as "All files (*.*)" with "*.*".</summary>
    public class FileFilter
    {
        public string Description { get; set; }
        public string Wildcard { get; set; }
        public bool Selected { get; set; }
    }
}
