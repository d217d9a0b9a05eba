// Stand-in for the gallery service's MediaItem: the sizes the server keeps of one picture.
using System.Collections.Generic;

namespace Evrerel.Service.Gallery
{
	public class MediaItem
	{
		public List<Vector2I> Sizes;
	}
}
