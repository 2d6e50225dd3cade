// Test-only stand-in for WPF's PresentationCore (Mono has none): the types the tested logic
// names, so that its classes load under Mono. Nothing here draws or runs a UI.
namespace System.Windows.Media
{
    public struct Color
    {
    }
}
