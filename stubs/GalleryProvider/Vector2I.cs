// Stand-in for the gallery service's Vector2I: a picture size in whole pixels.
namespace Evrerel.Service.Gallery
{
	public struct Vector2I
	{
		public int x;
		public int y;

		public Vector2I(int x, int y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
