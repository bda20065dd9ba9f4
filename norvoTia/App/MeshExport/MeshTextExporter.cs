/*
 * Writes the polyface meshes from a list of drawing objects to a text file, between a header and a
 * footer copied from two template files whose paths come from the string table. Export drives the
 * whole run: it copies the header, counts the polyfaces, writes declaration lines, then writes
 * three blocks of per-corner data for each polyface (positions, normals and colors, six entries
 * per face each), then fixed trailing lines and the footer. WritePoint and WriteColor each format
 * one value per line in the invariant culture, using the writer that Export opened. Objects that
 * are not polyfaces are skipped in every pass. The static constructor checks a component license
 * before the type can be used.
 */
namespace App.MeshExport
{
    /// <summary>
    /// Names the provider that LicenseManager.Validate, called in the static constructor, asks for
    /// a license for this type.
    /// </summary>
    [global::System.ComponentModel.LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
    class MeshTextExporter
    {
        /// <summary>
        /// NoInlining, set on every method here, stops the JIT from inlining the member. The
        /// constructor does nothing more, because the license check has already run in the static
        /// constructor before any instance exists.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MeshTextExporter()
        {
        }
        /// <summary>
        /// Preconditions: objects must not be null, both template files must exist, each face needs
        /// real indices 0 to 3 that, made positive, are valid in both VertexList and Vertices, and
        /// each LineColor._colorOgl needs at least four floats. Any existing file at path is
        /// replaced.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Export( string path, global::System.Collections.Generic.List<norvoTia.Objects.sdBase> objects )
        {
            // The old file is removed first because FileMode.CreateNew below throws an IOException
            // when the file already exists.
            if( global::System.IO.File.Exists( path ) )
            {
                global::System.IO.File.Delete( path );
            }
            // FileShare.None keeps other readers and writers out of the file until the stream is
            // closed at the end of the method.
            global::System.IO.FileStream stream = new global::System.IO.FileStream( path, global::System.IO.FileMode.CreateNew, global::System.IO.FileAccess.Write, global::System.IO.FileShare.None );
            global::System.IO.StreamWriter writer = new global::System.IO.StreamWriter( stream );
            // The header goes first, so the template text opens the file before any count or mesh
            // data.
            WriteHeader( writer );
            // Counts the polyfaces, the only objects written below, and the same count is repeated
            // into each of the declaration lines below.
            int solidCount;
            solidCount = 0;
            int index;
            for( index = 0; index < objects.Count; index++ )
            {
                // This is the same type test the writing loop uses, so solidCount always equals
                // the number of mesh blocks written; for example, [polyface, line, polyface] gives
                // 2.
                if( objects[ index ] is norvoTia.Objects.sdPolyface )
                {
                    solidCount++;
                }
            }
            writer.WriteLine( Resources.StringTable.GetString2( 28018 ) + solidCount.ToString() + Resources.StringTable.GetString2( 22328 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28056 ) + solidCount.ToString() + Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28154 ) + solidCount.ToString() + Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28238 ) + solidCount.ToString() + Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28324 ) + solidCount.ToString() + Resources.StringTable.GetString2( 28146 ) );
            // These four lines hold no count and are the same for every input.
            writer.WriteLine( Resources.StringTable.GetString2( 28408 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28438 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28490 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28516 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28554 ) + solidCount.ToString() + Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28610 ) );
            int meshIndex;
            // meshIndex advances only for polyfaces, so the mesh numbers run from 0 to solidCount
            // - 1 without gaps; in [polyface, line, polyface] the meshes are 0 and 1, although
            // their object indices are 0 and 2.
            meshIndex = 0;
            int objectIndex;
            for( objectIndex = 0; objectIndex < objects.Count; objectIndex++ )
            {
                if( objects[ objectIndex ] is norvoTia.Objects.sdPolyface )
                {
                    // The is test above has already passed, so this as cast cannot give null.
                    norvoTia.Objects.sdPolyface polyface = objects[ objectIndex ] as norvoTia.Objects.sdPolyface;
                    // Two lines name the mesh by its number, and one color line for the whole mesh
                    // follows, closed by the same line that ends each data block.
                    writer.WriteLine( Resources.StringTable.GetString2( 28662 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28686 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 28662 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28722 ) );
                    // WriteColor reads the first four floats of _colorOgl.
                    WriteColor( writer, polyface.LineColor._colorOgl );
                    writer.WriteLine( Resources.StringTable.GetString2( 22458 ) );
                    // Opens the position block. Its prefix comes back in the two lines after the
                    // block, which repeat the mesh number and give the entry count.
                    writer.WriteLine( Resources.StringTable.GetString2( 28736 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28796 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 28844 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28968 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 28978 ) );
                    int faceIndex;
                    // Each face is split into two triangles over its four corners, 2-3-0 and
                    // 0-1-2, so six points are written per face and the two triangles share the
                    // corner pair 0 and 2. Math.Abs drops any sign on a stored index before it is
                    // used with VertexList.
                    for( faceIndex = 0; faceIndex < polyface.FaceList.Count; faceIndex++ )
                    {
                        norvoTia.MeshIndex.Face3d face = polyface.FaceList[ faceIndex ];
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 2 ] ) ] );
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 3 ] ) ] );
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 0 ] ) ] );
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 0 ] ) ] );
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 1 ] ) ] );
                        WritePoint( writer, polyface.VertexList[ global::System.Math.Abs( face.RealIndex[ 2 ] ) ] );
                    }
                    writer.WriteLine( Resources.StringTable.GetString2( 22458 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29006 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 28736 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29160 ) );
                    // The count is faces × 2 triangles × 3 corners; for example, 5 faces give 30,
                    // which matches the six WritePoint calls per face above.
                    writer.WriteLine( Resources.StringTable.GetString2( 28736 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29190 ) + ( polyface.FaceList.Count * 2 * 3 ).ToString() + Resources.StringTable.GetString2( 22328 ) );
                    // Opens the normal block, whose prefix is reused in the count lines that
                    // follow it.
                    writer.WriteLine( Resources.StringTable.GetString2( 29216 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28796 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29272 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28968 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29390 ) );
                    for( faceIndex = 0; faceIndex < polyface.FaceList.Count; faceIndex++ )
                    {
                        norvoTia.MeshIndex.Face3d face = polyface.FaceList[ faceIndex ];

                        // The face normal is worked out once per face and serves both as the
                        // reference for the angle test and as the fallback for all six corners.
                        norvoTia.sdGeometry.Point3D normal = face.ComputeNormal();
                        global::System.Collections.Generic.List<int> indices = new global::System.Collections.Generic.List<int>();
                        // This is the same six-corner order as the position block, so the n-th
                        // normal lines up with the n-th position.
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 2 ] ) );
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 3 ] ) );
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 0 ] ) );
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 0 ] ) );
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 1 ] ) );
                        indices.Add( global::System.Math.Abs( face.RealIndex[ 2 ] ) );

                        int position;
                        for( position = 0; position < indices.Count; position++ )
                        {
                            int vertexIndex = indices[ position ];
                            // Vertices is read with the same positive index as VertexList, so both
                            // lists need an entry at that index.
                            norvoTia.MeshIndex.sdVertex vertex = polyface.Vertices[ vertexIndex ];
                            int entryIndex;
                            // A vertex can hold several smoothing groups; one normal is written for
                            // each position, the first group within the polyface's EdgeAngle of
                            // this face's normal, as the shaded mesh takes it. This keeps smooth
                            // shading within that angle and leaves sharper corners as hard edges.
                            for( entryIndex = 0; entryIndex < vertex.OffsetCalculator.NormalGroups.Count; entryIndex++ )
                            {
                                // The test is strictly less than, so a group whose angle to the
                                // face normal exactly equals EdgeAngle is not taken.
                                double angle = norvoTia.sdGeometry.sdMath.AngleBetweenVectors( normal, vertex.OffsetCalculator.NormalGroups[ entryIndex ].Normal );
                                if( angle < polyface.EdgeAngle )
                                {
                                    // Breaking out leaves entryIndex below the group count, and
                                    // the test after the loop uses that to tell whether a group's
                                    // normal was already written.
                                    WritePoint( writer, vertex.OffsetCalculator.NormalGroups[ entryIndex ].Normal );
                                    break;
                                }
                            }
                            // With no group within the angle, or none worked out yet, the face's
                            // own normal is written.
                            if( entryIndex == vertex.OffsetCalculator.NormalGroups.Count )
                            {
                                WritePoint( writer, normal );
                            }
                        }
                    }
                    // Closes the normal block, which again has six entries per face.
                    writer.WriteLine( Resources.StringTable.GetString2( 22458 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29426 ) );

                    writer.WriteLine( Resources.StringTable.GetString2( 29216 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29160 ) );
                    // The same count of six per face is written as for positions, since every
                    // corner got exactly one normal.
                    writer.WriteLine( Resources.StringTable.GetString2( 29216 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29190 ) + ( polyface.FaceList.Count * 2 * 3 ).ToString() + Resources.StringTable.GetString2( 22328 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29590 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28796 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29644 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 28968 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29760 ) );
                    // The color block writes one color per corner, all of them the polyface's
                    // single line color, so it has the same six-per-face count as the other two
                    // blocks.
                    for( faceIndex = 0; faceIndex < polyface.FaceList.Count; faceIndex++ )
                    {
                        WriteColor( writer, polyface.LineColor._colorOgl );
                        WriteColor( writer, polyface.LineColor._colorOgl );
                        WriteColor( writer, polyface.LineColor._colorOgl );
                        WriteColor( writer, polyface.LineColor._colorOgl );
                        WriteColor( writer, polyface.LineColor._colorOgl );
                        WriteColor( writer, polyface.LineColor._colorOgl );
                    }
                    writer.WriteLine( Resources.StringTable.GetString2( 22458 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29782 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29590 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29932 ) );
                    writer.WriteLine( Resources.StringTable.GetString2( 29590 ) + meshIndex.ToString() + Resources.StringTable.GetString2( 29190 ) + ( polyface.FaceList.Count * 2 * 3 ).ToString() + Resources.StringTable.GetString2( 22328 ) );
                    // meshIndex is increased only inside the polyface branch, which keeps the
                    // numbering tied to written meshes.
                    meshIndex++;
                }
            }
            // From here to the footer, every line comes from the string table alone and is the
            // same for every export. Several groups open with one repeated line and close with the
            // string that also serves as a suffix on the declaration lines.
            writer.WriteLine( Resources.StringTable.GetString2( 10852 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 29962 ) );

            writer.WriteLine( Resources.StringTable.GetString2( 30010 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30124 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30232 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30368 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30510 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30670 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30792 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30910 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30944 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30974 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31046 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31158 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31270 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30944 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31380 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31470 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31594 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31718 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30944 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31840 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 31940 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32054 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32168 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30944 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32280 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32378 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32490 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32602 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 10852 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32712 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32826 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32938 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 32972 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33048 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33114 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33158 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33182 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33256 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33356 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33578 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 30944 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33724 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33798 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33834 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33870 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 28146 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 33904 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 34034 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 34290 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 34414 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 34658 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 34784 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 35032 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 10852 ) );
            writer.WriteLine( Resources.StringTable.GetString2( 10852 ) );
            // The footer is written last, after all mesh data and the fixed lines.
            WriteFooter( writer );
            // Closing the writer flushes its buffered text to the file; without it, the end of the
            // output could be lost. StreamWriter.Close also closes the underlying stream, so the
            // next call finds it already closed.
            writer.Close();
            stream.Close();
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WritePoint( global::System.IO.StreamWriter writer, norvoTia.sdGeometry.Point3D point )
        {
            // InvariantCulture keeps the decimal point as a period whatever the user's locale, so
            // 1.5 never becomes "1,5". The separator follows each of the three components, the
            // last one too, and then a line break is added.
            writer.WriteLine( point.X.ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) + point.Y.ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) + point.Z.ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) );
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteColor( global::System.IO.StreamWriter writer, float[] color )
        {
            // All four components are written, so the array needs at least four elements or an
            // IndexOutOfRangeException is thrown. The trailing separator works the same way as in
            // WritePoint.
            writer.WriteLine( color[ 0 ].ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) + color[ 1 ].ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) + color[ 2 ].ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) + color[ 3 ].ToString( global::System.Globalization.CultureInfo.InvariantCulture ) + Resources.StringTable.GetString2( 78 ) );
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteHeader( global::System.IO.StreamWriter writer )
        {
            // A missing header template makes File.Open throw, which ends Export after the old
            // output file has already been deleted. FileShare.Write lets other processes write the
            // template while it is being read here.
            global::System.IO.FileStream stream = global::System.IO.File.Open( Resources.StringTable.GetString2( 35180 ), global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Write );
            // The header is decoded with Encoding.Default, while the footer reader uses
            // StreamReader's own default, so the two templates can be read with different
            // encodings.
            global::System.Text.Encoding encoding = global::System.Text.Encoding.Default;
            global::System.IO.StreamReader reader = new global::System.IO.StreamReader( stream, encoding );
            // The first line of the header template is read and thrown away, and only the rest is
            // copied; the footer, by contrast, is copied whole.
            reader.ReadLine();
            string content = reader.ReadToEnd();
            // WriteLine adds a line break after the copied text, so a template that already ends
            // with a newline leaves an empty line in the output.
            writer.WriteLine( content );
            reader.Close();
            stream.Close();
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteFooter( global::System.IO.StreamWriter writer )
        {
            // The footer template path comes from the string table too, and a missing file makes
            // File.Open throw here, after all mesh data has been written.
            global::System.IO.FileStream stream = global::System.IO.File.Open( Resources.StringTable.GetString2( 35202 ), global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Write );
            global::System.IO.StreamReader reader = new global::System.IO.StreamReader( stream );
            // The whole footer is read, its first line included, and then written with one added
            // line break.
            string content = reader.ReadToEnd();
            writer.WriteLine( content );
            reader.Close();
            stream.Close();
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static MeshTextExporter()
        {
            // The static constructor runs once, before the first use of the type. If Validate
            // throws a LicenseException, it reaches callers wrapped in a
            // TypeInitializationException, and the type cannot be used for the rest of the
            // application domain.
            global::System.ComponentModel.LicenseManager.Validate( typeof( MeshTextExporter ) );
        }
    }
}
