using System.ComponentModel;

namespace Analitico;

/// <summary>
/// Fake designer type to make the editor happy..
/// Editor is doing some weird casting between different versions of
/// the same assembly
/// </summary>
public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
}
