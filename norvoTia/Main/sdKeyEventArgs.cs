/*
 * Wraps a key code in a public int field, and runs a license check on the type once, before its
 * first use.
 */
using System.ComponentModel;
using System.Xml.Serialization;


namespace norvoTia.Main
{
  /// <summary>
  /// Carries a key code as a plain int.
  /// </summary>
  [LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
  public class sdKeyEventArgs
  {
    public int KeyValue;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public sdKeyEventArgs(int keyValue)
    {
       KeyValue = keyValue;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    static sdKeyEventArgs()
    {
      // If validation throws, the type initializer fails, and every later use of the type throws a
      // TypeInitializationException.
      LicenseManager.Validate(typeof(sdKeyEventArgs));
    }
  }
}
