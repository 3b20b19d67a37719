namespace StartupShell
{
	/// <summary>
	/// A named item of an SSItemCollection; the collection matches names against id.
	/// </summary>
	public class SSItem
	{
		public string id;

		public SSItem(string name)
		{
			id = name;
		}
	}
}
