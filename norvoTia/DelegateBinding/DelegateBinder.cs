/*
 * Binds static delegate fields to methods by metadata token arithmetic. The static constructor
 * caches the assembly's manifest module, and BindDelegates depends on it to turn a TypeDef row
 * number into a type. For each public field of that type, it resolves a method from the field's
 * own token and stores a delegate of that type in the field.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.Win32.SafeHandles;

using System.Security.Cryptography.X509Certificates;

namespace DelegateBinding
{
    class DelegateBinder
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DelegateBinder()
		{
		}
		internal delegate void BindingCallback(Object o);
		internal static Module ManifestModule;

		[MethodImpl(MethodImplOptions.NoInlining)]
        static DelegateBinder()
        {
            ManifestModule = typeof(DelegateBinder).Assembly.ManifestModule;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BindDelegates(int typemdt)
        {
            Type type = DelegateBinder.ManifestModule.ResolveType(0x2000000 + typemdt);
            FieldInfo[] fields = type.GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo fieldInfo = fields[i];
                // Adding 0x6000000 to a field token turns it into a MemberRef token with the same
                // row. For example, field 0x04000003 resolves the method at 0x0A000003.
                // SetValue(null, ...) requires the field to be static.
                MethodInfo methodInfo = (MethodInfo)DelegateBinder.ManifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x6000000);
                fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
            }
        }
    }
}
