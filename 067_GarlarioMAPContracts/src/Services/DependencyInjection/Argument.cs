namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Placeholder for an injected constructor parameter inside a registration expression; the
    /// expression is only inspected, never run.
    /// </summary>
    public static class Argument
    {
        public static T Of<T>()
        {
            return default(T);
        }
    }
}
