/*
 * Holds material lighting values: specular, diffuse and ambient colors as four-element float
 * arrays, plus a shininess scalar. Properties expose the first three components of each array for
 * an expandable property view. Save and Load move all values through a binary stream. Save writes
 * a version number, then the three arrays and shininess as doubles. Load reads the version and
 * picks the matching reader, so the write order in Save and the read order in ReadVersion1 must
 * stay identical.
 */
using System.Runtime.ConstrainedExecution;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.Main;
using Licensing3;
namespace Materials;

/***
  
  Export and import global properties

 */
[TypeConverter(typeof(ExpandableObjectConverter)), LicenseProvider(typeof(LicenseKeyProvider))]
internal class MaterialSettings
{

    /// <summary>
    /// Each color array is created with four floats in the constructor. The properties reach only
    /// indices 0 to 2, so index 3 changes only through Load.
    /// </summary>
    float[] specular;
    float shininess;
    float[] diffuse;
    float[] ambient;

    #region "Properties"

    public float SpecularRed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return specular[0];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            specular[0] = value;
        }
    }

    public float SpecularGreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return specular[1];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            specular[1] = value;
        }
    }

    public float SpecularBlue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return specular[2];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            specular[2] = value;
        }
    }

    public float DiffuseRed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return diffuse[0];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            diffuse[0] = value;
        }
    }

    public float DiffuseGreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return diffuse[1];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            diffuse[1] = value;
        }
    }

    public float DiffuseBlue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return diffuse[2];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            diffuse[2] = value;
        }
    }

    public float AmbientRed
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ambient[0];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            ambient[0] = value;
        }
    }

    public float AmbientGreen
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ambient[1];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            ambient[1] = value;
        }
    }

    public float AmbientBlue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return ambient[2];
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            ambient[2] = value;
        }
    }

    public float Shininess
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return shininess;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            shininess = value;
        }
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    static MaterialSettings()
    {
        LicenseManager.Validate(typeof(MaterialSettings));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MaterialSettings()
    {
        // Defaults are white specular and diffuse, a dim 0.1 ambient, 1.0 in every fourth slot,
        // and shininess 40.
        specular = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        shininess = 40.0f;
        diffuse = new float[] { 1.0f, 1.0f, 1.0f, 1.0f };
        ambient = new float[] { 0.1f, 0.1f, 0.1f, 1.0f };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Initialize()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Save(BinaryWriter a)
    {
        // The version goes first as a 32-bit int so Load can choose a reader before touching any
        // field. Save always writes version 1.
        int ver = 1;

        a.Write(ver);

        // Every float is widened to double, so each array takes 4 x 8 = 32 bytes and the whole
        // record is 4 + 3 x 32 + 8 = 108 bytes.
        for (int i = 0; i <= 3; i++)
        {
            a.Write((double)specular[i]);
        }

        for (int i = 0; i <= 3; i++)
        {
            a.Write((double)diffuse[i]);
        }

        for (int i = 0; i <= 3; i++)
        {
            a.Write((double)ambient[i]);
        }

        // Shininess is written last, after all three arrays, and ReadVersion1 reads it last to
        // match.
        a.Write((double)shininess);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal void Load(BinaryReader a)
    {
        // A version other than 1 or 2 throws before any field is changed, so the current values
        // stay as they were.
        int ver = a.ReadInt32();

        switch (ver)
        {
            case 1:
                ReadVersion1(a);
                break;
            case 2:
                ReadVersion2(a);
                break;
            default:
                throw (new Exception("invalid version"));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ReadVersion2(BinaryReader a)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void ReadVersion1(BinaryReader a)
    {
        // Reads specular, diffuse, ambient, then shininess, the same order Save writes them.
        // Doubles that Save produced from floats narrow back exactly. A stream that ends early
        // throws EndOfStreamException partway, after the earlier arrays have already been
        // overwritten.
        for (int i = 0; i <= 3; i++)
        {
            specular[i] = (float)a.ReadDouble();
        }

        for (int i = 0; i <= 3; i++)
        {
            diffuse[i] = (float)a.ReadDouble();
        }

        for (int i = 0; i <= 3; i++)
        {
            ambient[i] = (float)a.ReadDouble();
        }

        shininess = (float)a.ReadDouble();
    }
}
