using Evrerel.Service.Gallery;

namespace Evrerel.SolarWalk
{
	/// <summary>
	/// The info panel's gallery: the media listed for an object's gallery tag and their pictures,
	/// at the server size nearest this screen.
	/// </summary>
	public class InfoGalleryProvider : GalleryImageProvider
	{
		public InfoGalleryProvider(GalleryProvider galleryProvider) : base(galleryProvider)
		{
		}
	}
}
