using System.Reflection;

/// <summary>
/// Reaches a form's controls and handlers as the designer wired them.
/// </summary>
public static class Ui
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, Members).GetValue(owner);
    }

    public static object Call(object owner, string name, params object[] args)
    {
        MethodInfo method = owner.GetType().GetMethod(name, Members);
        return method.Invoke(owner, method.GetParameters().Length == 2 ? new object[] { owner, System.EventArgs.Empty } : args);
    }
}
