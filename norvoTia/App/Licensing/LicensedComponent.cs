/*
 * Holds three float values, an optional weight and an arbitrary object tag, and makes use of the
 * type depend on license validation. The static constructor asks LicenseManager to validate the
 * type with the provider named in the LicenseProvider attribute. Each instance constructor copies
 * its arguments into the public fields and increments a shared counter.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;

namespace App.Licensing
{
    [LicenseProvider(typeof (Licensing3.LicenseKeyProvider))]
    [Serializable]
    internal class LicensedComponent
    {
        /// <summary>
        /// Counts constructor calls across the whole type; nothing shown decrements it.
        /// </summary>
        public static int InstanceCount;
        public float X;
        public float Y;
        public float Z;
        public object Tag;
        public float Weight;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicensedComponent(float a, float b, float c, object d)
        {
            Runtime.NoOpHelper.Noop();
            this.X = a;
            this.Y = b;
            this.Z = c;
            this.Tag = d;
            ++LicensedComponent.InstanceCount;
        }

        /// <summary>
        /// Also sets Weight; the four-argument constructor leaves it at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicensedComponent(float a, float b, float c, object d, float e)
        {
            Runtime.NoOpHelper.Noop();
            this.X = a;
            this.Y = b;
            this.Z = c;
            this.Tag = d;
            this.Weight = e;
            ++LicensedComponent.InstanceCount;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearTag()
        {
            this.Tag = (object) null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        #pragma warning disable CA1810 // Initialize reference type static fields inline
        static LicensedComponent()
        #pragma warning restore CA1810 // Initialize reference type static fields inline
        {
            // If validation throws, type initialization fails and later uses of the type throw
            // TypeInitializationException.
            LicenseManager.Validate(typeof (LicensedComponent));
            Runtime.NoOpHelper.Noop();
        }
    }
}
