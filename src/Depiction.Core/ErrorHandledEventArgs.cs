/*
 * Declares a delegate type for callbacks that receive an exception and return nothing.
 */
namespace Depiction.Core
{
    public delegate void ErrorHandledEventArgs(System.Exception ex);
}
