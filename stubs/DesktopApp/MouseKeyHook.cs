// Stand-in for Gma.System.MouseKeyHook (the global keyboard and mouse hook package, which NuGet does not serve here).
// Inside this namespace `System` means Gma.System: write global::System.
namespace Gma.System.MouseKeyHook
{
    /// <summary>004 only declares a field of this type.</summary>
    public interface IKeyboardMouseEvents
    {
    }
}
