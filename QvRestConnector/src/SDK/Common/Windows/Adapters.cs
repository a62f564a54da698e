namespace Garvovex.Connectors.SDK.Common.Windows
{
    // Registered by Program, but nothing calls a member of them.
    public interface IPropertiesEditingAdapter
    {
    }

    public class DefaultPropertiesEditingAdapter : IPropertiesEditingAdapter
    {
    }

    public interface ISelectPropertiesOverrider
    {
    }

    public class SelectPropertiesOverrider : ISelectPropertiesOverrider
    {
    }
}
