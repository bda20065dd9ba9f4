/*
 * Describes one light's colour terms, position, spot cone, attenuation and ID, in the form
 * IRenderer's SetLight call takes.
 */
using norvoTia.sdGeometry;

namespace norvoTia.External.Rendering
{
    public interface ILight
    {
        float IsSpot { get; set; }
        float[] PAmbient { get; set; }  
        float[] PDiffuse { get; set; }  
        float[] PSpecular { get; set; }  
        Point3D PPosition { get; set; }
        /// <summary>
        /// Position is read-only while PPosition can be set, so the two may hold separate values.
        /// </summary>
        Point3D Position { get; }
        bool CastLightFromCenter { get; set; }
        float[] PSpotDirection { get; set; }
        float PSpotExponent { get; set; }
        float PSpotCutoff { get; set; }
        float PConstant_Attenuation { get; set; }
        float PLinear_Attenuation { get; set; }
        float PQuadratic_Attenuation { get; set; }
        int LightID { get; set; }
        
    }
}
