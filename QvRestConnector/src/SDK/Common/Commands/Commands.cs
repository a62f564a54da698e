namespace Garvovex.Connectors.SDK.Common.Commands
{
    // Registered by Program, but nothing calls a member of them.
    public interface ICommandFactory
    {
    }

    public class CommandFactory : ICommandFactory
    {
    }

    public class ExecuteCommandCommand
    {
    }

    public class EvaluatePropertyChangeCommand
    {
    }
}
