/// <summary>
/// Where a file listed in the metadata is kept; the name is written into the metadata key and its
/// "location" attribute: local, shipped with the app, or remote, fetched from the server.
/// </summary>
public enum MetaDataLocation
{
	local,
	remote
}
