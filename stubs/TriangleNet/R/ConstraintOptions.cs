// Stand-in for the constraint options of the project's renamed Triangle.NET copy
// (TriangleNetR.Meshing.ConstraintOptions); the library sets none of them.
namespace TriangleNetR.Meshing
{
	public class ConstraintOptions
	{
	}
}
