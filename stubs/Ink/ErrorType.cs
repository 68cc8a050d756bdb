// Stand-in for the ink runtime's error kinds and error handler (Ink.ErrorType, Ink.ErrorHandler).
namespace Ink
{
    public enum ErrorType
    {
        Author,
        Warning,
        Error
    }

    public delegate void ErrorHandler(string message, ErrorType type);
}
