// Pnt: a point on the map (x, y), -1 when there is none.
namespace Pnt {
	public struct Point2D {
		public int x;
		public int y;

		public Point2D(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}
}
