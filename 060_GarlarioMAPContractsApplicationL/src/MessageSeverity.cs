/*
 * Severity levels have no explicit values, so Other is 0 and is the default.
 */
namespace Garlario.MAP.Contracts.Application.LiveData
{
    public enum MessageSeverity
    {
        Other,

        Comment,

        Info,

        Warning,

        Error,

        Unknown,

        Information,

        Undefined,
    }
}
