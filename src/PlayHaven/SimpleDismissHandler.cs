/*
 * Parameterless callback with no return value; unlike DismissHandler it carries no id.
 */
namespace PlayHaven {
    public delegate void SimpleDismissHandler();
}
