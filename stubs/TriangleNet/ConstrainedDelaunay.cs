// Stand-in for the Triangle.NET mesher's core (used by the TriangleNet and TriangleNetR stand-ins):
// a constrained Delaunay triangulation of a planar straight-line graph, written for the calls the
// library makes. Points are inserted with Bowyer-Watson, constraint segments are recovered by edge
// flips, and triangles outside the segments (reached from the convex hull) and inside holes
// (reached from each hole point) are removed, as Triangle does. No quality refinement is done.
// Where input segments cross, or a segment runs through a vertex, the crossing point is added as a
// new vertex (numbered after the input vertices), as Triangle does. Duplicate input vertices are
// ignored: triangles use the first of them.
using System;
using System.Collections.Generic;

namespace TriangleNet
{
	internal static class ConstrainedDelaunay
	{
		private sealed class State
		{
			internal readonly List<double> X = new List<double>();
			internal readonly List<double> Y = new List<double>();
			internal readonly List<int[]> Triangles = new List<int[]>();
			internal readonly Dictionary<long, int> Edges = new Dictionary<long, int>();
			internal readonly HashSet<long> Constrained = new HashSet<long>();
			internal int SuperStart;
			internal int LastTriangle;
		}

		private static long Key(int a, int b)
		{
			return ((long)a << 32) | (uint)b;
		}

		private static long UndirectedKey(int a, int b)
		{
			return a < b ? Key(a, b) : Key(b, a);
		}

		private static double Orient(State s, int a, int b, int c)
		{
			return (s.X[b] - s.X[a]) * (s.Y[c] - s.Y[a]) - (s.Y[b] - s.Y[a]) * (s.X[c] - s.X[a]);
		}

		private static double Orient(double ax, double ay, double bx, double by, double cx, double cy)
		{
			return (bx - ax) * (cy - ay) - (by - ay) * (cx - ax);
		}

		/// <summary>Positive when d lies inside the circumcircle of the counter-clockwise triangle abc.</summary>
		private static double InCircle(State s, int a, int b, int c, int d)
		{
			double adx = s.X[a] - s.X[d], ady = s.Y[a] - s.Y[d];
			double bdx = s.X[b] - s.X[d], bdy = s.Y[b] - s.Y[d];
			double cdx = s.X[c] - s.X[d], cdy = s.Y[c] - s.Y[d];
			double ad = adx * adx + ady * ady, bd = bdx * bdx + bdy * bdy, cd = cdx * cdx + cdy * cdy;
			return adx * (bdy * cd - bd * cdy) - ady * (bdx * cd - bd * cdx) + ad * (bdx * cdy - bdy * cdx);
		}

		/// <summary>True when the open segments ab and cd cross at one interior point.</summary>
		private static bool Crosses(State s, int a, int b, int c, int d)
		{
			if (a == c || a == d || b == c || b == d)
			{
				return false;
			}
			double o1 = Orient(s, a, b, c), o2 = Orient(s, a, b, d), o3 = Orient(s, c, d, a), o4 = Orient(s, c, d, b);
			return ((o1 > 0 && o2 < 0) || (o1 < 0 && o2 > 0)) && ((o3 > 0 && o4 < 0) || (o3 < 0 && o4 > 0));
		}

		private static void AddTriangle(State s, int a, int b, int c)
		{
			int index = s.Triangles.Count;
			s.Triangles.Add(new int[] { a, b, c });
			s.Edges[Key(a, b)] = index;
			s.Edges[Key(b, c)] = index;
			s.Edges[Key(c, a)] = index;
			s.LastTriangle = index;
		}

		private static void RemoveTriangle(State s, int index)
		{
			int[] t = s.Triangles[index];
			for (int i = 0; i < 3; i++)
			{
				long k = Key(t[i], t[(i + 1) % 3]);
				int owner;
				if (s.Edges.TryGetValue(k, out owner) && owner == index)
				{
					s.Edges.Remove(k);
				}
			}
			s.Triangles[index] = null;
		}

		private static int Neighbour(State s, int a, int b)
		{
			int index;
			return s.Edges.TryGetValue(Key(b, a), out index) ? index : -1;
		}

		private static int Third(int[] t, int a, int b)
		{
			for (int i = 0; i < 3; i++)
			{
				if (t[i] == a && t[(i + 1) % 3] == b)
				{
					return t[(i + 2) % 3];
				}
			}
			return -1;
		}

		private static int Locate(State s, int p)
		{
			int current = s.LastTriangle;
			if (current < 0 || current >= s.Triangles.Count || s.Triangles[current] == null)
			{
				current = -1;
				for (int i = s.Triangles.Count - 1; i >= 0 && current < 0; i--)
				{
					if (s.Triangles[i] != null) current = i;
				}
			}
			for (int steps = 0; steps <= s.Triangles.Count; steps++)
			{
				int[] t = s.Triangles[current];
				int next = -1;
				for (int i = 0; i < 3 && next < 0; i++)
				{
					if (Orient(s, t[i], t[(i + 1) % 3], p) < 0)
					{
						next = Neighbour(s, t[i], t[(i + 1) % 3]);
						if (next < 0) break;
					}
				}
				if (next < 0)
				{
					break;
				}
				current = next;
			}
			int[] found = s.Triangles[current];
			if (Orient(s, found[0], found[1], p) >= 0 && Orient(s, found[1], found[2], p) >= 0 && Orient(s, found[2], found[0], p) >= 0)
			{
				return current;
			}
			// The walk did not end in a triangle holding p: search all of them.
			for (int i = 0; i < s.Triangles.Count; i++)
			{
				int[] t = s.Triangles[i];
				if (t != null && Orient(s, t[0], t[1], p) >= 0 && Orient(s, t[1], t[2], p) >= 0 && Orient(s, t[2], t[0], p) >= 0)
				{
					return i;
				}
			}
			return current;
		}

		private static void InsertPoint(State s, int p)
		{
			int start = Locate(s, p);
			HashSet<int> bad = new HashSet<int> { start };
			Queue<int> queue = new Queue<int>();
			queue.Enqueue(start);
			while (queue.Count > 0)
			{
				int[] t = s.Triangles[queue.Dequeue()];
				for (int i = 0; i < 3; i++)
				{
					int n = Neighbour(s, t[i], t[(i + 1) % 3]);
					if (n >= 0 && !bad.Contains(n))
					{
						int[] u = s.Triangles[n];
						if (InCircle(s, u[0], u[1], u[2], p) > 0)
						{
							bad.Add(n);
							queue.Enqueue(n);
						}
					}
				}
			}
			List<int[]> boundary = new List<int[]>();
			foreach (int index in bad)
			{
				int[] t = s.Triangles[index];
				for (int i = 0; i < 3; i++)
				{
					int n = Neighbour(s, t[i], t[(i + 1) % 3]);
					if (n < 0 || !bad.Contains(n))
					{
						boundary.Add(new int[] { t[i], t[(i + 1) % 3] });
					}
				}
			}
			foreach (int index in bad)
			{
				RemoveTriangle(s, index);
			}
			foreach (int[] e in boundary)
			{
				AddTriangle(s, e[0], e[1], p);
			}
		}

		/// <summary>Flips the edge ab shared by triangles (a,b,p) and (b,a,q) into the edge pq.</summary>
		private static void Flip(State s, int a, int b, int p, int q)
		{
			RemoveTriangle(s, s.Edges[Key(a, b)]);
			RemoveTriangle(s, s.Edges[Key(b, a)]);
			AddTriangle(s, a, q, p);
			AddTriangle(s, q, b, p);
		}

		private static void InsertSegment(State s, int a, int b)
		{
			if (s.Edges.ContainsKey(Key(a, b)) || s.Edges.ContainsKey(Key(b, a)))
			{
				s.Constrained.Add(UndirectedKey(a, b));
				return;
			}
			Queue<int[]> crossing = new Queue<int[]>();
			for (int i = 0; i < s.Triangles.Count; i++)
			{
				int[] t = s.Triangles[i];
				if (t == null) continue;
				for (int k = 0; k < 3; k++)
				{
					int u = t[k], v = t[(k + 1) % 3];
					if (u < v && Crosses(s, a, b, u, v))
					{
						crossing.Enqueue(new int[] { u, v });
					}
				}
			}
			List<int[]> created = new List<int[]>();
			int limit = 1000 + 20 * crossing.Count * crossing.Count;
			for (int guard = 0; crossing.Count > 0 && guard < limit; guard++)
			{
				int[] e = crossing.Dequeue();
				int t1, t2;
				if (!s.Edges.TryGetValue(Key(e[0], e[1]), out t1) || !s.Edges.TryGetValue(Key(e[1], e[0]), out t2))
				{
					continue;
				}
				int p = Third(s.Triangles[t1], e[0], e[1]);
				int q = Third(s.Triangles[t2], e[1], e[0]);
				if (s.Constrained.Contains(UndirectedKey(e[0], e[1])) || !Crosses(s, p, q, e[0], e[1]))
				{
					crossing.Enqueue(e);
					continue;
				}
				Flip(s, e[0], e[1], p, q);
				if (Crosses(s, a, b, p, q))
				{
					crossing.Enqueue(new int[] { p, q });
				}
				else
				{
					created.Add(new int[] { p, q });
				}
			}
			if (s.Edges.ContainsKey(Key(a, b)) || s.Edges.ContainsKey(Key(b, a)))
			{
				s.Constrained.Add(UndirectedKey(a, b));
			}
			// The edges made while recovering the segment are flipped back towards Delaunay.
			for (int pass = 0; pass < 100; pass++)
			{
				bool changed = false;
				for (int i = 0; i < created.Count; i++)
				{
					int u = created[i][0], v = created[i][1];
					int t1, t2;
					if (s.Constrained.Contains(UndirectedKey(u, v)) || !s.Edges.TryGetValue(Key(u, v), out t1) || !s.Edges.TryGetValue(Key(v, u), out t2))
					{
						continue;
					}
					int p = Third(s.Triangles[t1], u, v);
					int q = Third(s.Triangles[t2], v, u);
					if (InCircle(s, u, v, p, q) > 0 && Crosses(s, p, q, u, v))
					{
						Flip(s, u, v, p, q);
						created[i] = new int[] { p, q };
						changed = true;
					}
				}
				if (!changed) break;
			}
		}

		private static void Eat(State s, Queue<int> seeds, bool[] removed)
		{
			while (seeds.Count > 0)
			{
				int index = seeds.Dequeue();
				if (removed[index]) continue;
				removed[index] = true;
				int[] t = s.Triangles[index];
				for (int i = 0; i < 3; i++)
				{
					if (s.Constrained.Contains(UndirectedKey(t[i], t[(i + 1) % 3])))
					{
						continue;
					}
					int n = Neighbour(s, t[i], t[(i + 1) % 3]);
					if (n >= 0 && !removed[n])
					{
						seeds.Enqueue(n);
					}
				}
			}
		}

		/// <summary>
		/// The part both Triangulate stand-ins share: triangulates the polygon's points with its
		/// segments and hole points, and adds each triangle made by newTriangle to triangles.
		/// </summary>
		internal static void Triangulate<T>(IEnumerable<Geometry.Point> points, IList<int[]> segments, IEnumerable<Geometry.Point> holes, ICollection<T> triangles, Func<int, int, int, T> newTriangle)
		{
			List<Geometry.Point> p = new List<Geometry.Point>(points);
			foreach (int[] t in Triangulate(p.ConvertAll(v => v.X), p.ConvertAll(v => v.Y), segments, new List<Geometry.Point>(holes).ConvertAll(h => new double[] { h.X, h.Y })))
			{
				triangles.Add(newTriangle(t[0], t[1], t[2]));
			}
		}

		/// <summary>
		/// Triangulates the points (x[i], y[i]) with the given constraint segments (pairs of point
		/// indices) and hole points. Returns counter-clockwise triangles of point indices; indices
		/// from x.Count on are vertices added where segments cross.
		/// </summary>
		internal static List<int[]> Triangulate(IList<double> x, IList<double> y, IList<int[]> segments, IList<double[]> holes)
		{
			List<int[]> result = new List<int[]>();
			int n = x.Count;
			if (n < 3)
			{
				return result;
			}
			// Coordinates are moved to the unit box around the origin to keep the predicates precise.
			double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
			for (int i = 0; i < n; i++)
			{
				minX = Math.Min(minX, x[i]); maxX = Math.Max(maxX, x[i]);
				minY = Math.Min(minY, y[i]); maxY = Math.Max(maxY, y[i]);
			}
			double scale = Math.Max(maxX - minX, maxY - minY);
			if (scale <= 0 || double.IsNaN(scale) || double.IsInfinity(scale))
			{
				return result;
			}
			double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;

			State s = new State();
			List<int> outputIndex = new List<int>();
			Dictionary<KeyValuePair<double, double>, int> byPosition = new Dictionary<KeyValuePair<double, double>, int>();
			int[] canonical = new int[n];
			for (int i = 0; i < n; i++)
			{
				KeyValuePair<double, double> position = new KeyValuePair<double, double>(x[i], y[i]);
				int c;
				if (!byPosition.TryGetValue(position, out c))
				{
					c = s.X.Count;
					byPosition[position] = c;
					s.X.Add((x[i] - cx) / scale);
					s.Y.Add((y[i] - cy) / scale);
					outputIndex.Add(i);
				}
				canonical[i] = c;
			}

			// Segments with their endpoints made canonical; repeated and zero-length ones dropped.
			List<int[]> segs = new List<int[]>();
			HashSet<long> seen = new HashSet<long>();
			if (segments != null)
			{
				foreach (int[] seg in segments)
				{
					if (seg[0] < 0 || seg[0] >= n || seg[1] < 0 || seg[1] >= n) continue;
					int a = canonical[seg[0]], b = canonical[seg[1]];
					if (a != b && seen.Add(UndirectedKey(a, b)))
					{
						segs.Add(new int[] { a, b });
					}
				}
			}

			// Crossing segments get a vertex at each crossing.
			int inputVertices = s.X.Count;
			List<List<int>> onSegment = new List<List<int>>();
			for (int i = 0; i < segs.Count; i++) onSegment.Add(new List<int>());
			for (int i = 0; i < segs.Count; i++)
			{
				for (int j = i + 1; j < segs.Count; j++)
				{
					int a = segs[i][0], b = segs[i][1], c = segs[j][0], d = segs[j][1];
					if (!Crosses(s, a, b, c, d)) continue;
					double d1 = Orient(s, c, d, a), d2 = Orient(s, c, d, b);
					double t = d1 / (d1 - d2);
					double px = s.X[a] + t * (s.X[b] - s.X[a]), py = s.Y[a] + t * (s.Y[b] - s.Y[a]);
					int v = s.X.Count;
					s.X.Add(px);
					s.Y.Add(py);
					outputIndex.Add(n + (v - inputVertices));
					onSegment[i].Add(v);
					onSegment[j].Add(v);
				}
			}
			// A segment running through another vertex is split there.
			List<int[]> pieces = new List<int[]>();
			for (int i = 0; i < segs.Count; i++)
			{
				int a = segs[i][0], b = segs[i][1];
				double dx = s.X[b] - s.X[a], dy = s.Y[b] - s.Y[a], len2 = dx * dx + dy * dy;
				List<int> inner = onSegment[i];
				for (int v = 0; v < inputVertices; v++)
				{
					if (v == a || v == b) continue;
					double t = ((s.X[v] - s.X[a]) * dx + (s.Y[v] - s.Y[a]) * dy) / len2;
					if (t > 0 && t < 1 && Math.Abs(Orient(s, a, b, v)) <= 1e-12 * len2)
					{
						inner.Add(v);
					}
				}
				inner.Sort((p, q) => ((s.X[p] - s.X[a]) * dx + (s.Y[p] - s.Y[a]) * dy).CompareTo((s.X[q] - s.X[a]) * dx + (s.Y[q] - s.Y[a]) * dy));
				int from = a;
				foreach (int v in inner)
				{
					if (v != from) pieces.Add(new int[] { from, v });
					from = v;
				}
				if (from != b) pieces.Add(new int[] { from, b });
			}

			// Bowyer-Watson inside a large enclosing triangle.
			s.SuperStart = s.X.Count;
			s.X.Add(-40); s.Y.Add(-30);
			s.X.Add(40); s.Y.Add(-30);
			s.X.Add(0); s.Y.Add(50);
			AddTriangle(s, s.SuperStart, s.SuperStart + 1, s.SuperStart + 2);
			for (int v = 0; v < s.SuperStart; v++)
			{
				InsertPoint(s, v);
			}
			foreach (int[] piece in pieces)
			{
				InsertSegment(s, piece[0], piece[1]);
			}

			// Triangles reached from the hull without crossing a segment, and those reached from a
			// hole point, are removed.
			bool[] removed = new bool[s.Triangles.Count];
			Queue<int> outside = new Queue<int>();
			for (int i = 0; i < s.Triangles.Count; i++)
			{
				int[] t = s.Triangles[i];
				if (t == null)
				{
					removed[i] = true;
				}
				else if (t[0] >= s.SuperStart || t[1] >= s.SuperStart || t[2] >= s.SuperStart)
				{
					if (pieces.Count > 0) outside.Enqueue(i);
					else removed[i] = true;
				}
			}
			Eat(s, outside, removed);
			if (holes != null)
			{
				foreach (double[] hole in holes)
				{
					double hx = (hole[0] - cx) / scale, hy = (hole[1] - cy) / scale;
					for (int i = 0; i < s.Triangles.Count; i++)
					{
						int[] t = s.Triangles[i];
						if (removed[i]) continue;
						if (Orient(s.X[t[0]], s.Y[t[0]], s.X[t[1]], s.Y[t[1]], hx, hy) >= 0 &&
							Orient(s.X[t[1]], s.Y[t[1]], s.X[t[2]], s.Y[t[2]], hx, hy) >= 0 &&
							Orient(s.X[t[2]], s.Y[t[2]], s.X[t[0]], s.Y[t[0]], hx, hy) >= 0)
						{
							Queue<int> seed = new Queue<int>();
							seed.Enqueue(i);
							Eat(s, seed, removed);
							break;
						}
					}
				}
			}
			for (int i = 0; i < s.Triangles.Count; i++)
			{
				if (!removed[i])
				{
					int[] t = s.Triangles[i];
					result.Add(new int[] { outputIndex[t[0]], outputIndex[t[1]], outputIndex[t[2]] });
				}
			}
			return result;
		}
	}
}
