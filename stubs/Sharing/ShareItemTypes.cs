// Stand-in for the sharing plug-in's ShareItemTypes: the ways a share can go out.
public enum ShareItemTypes
{
	Activity,
	Email,
	Facebook,
	Twitter,
	Instagram,
	Gallery
}
