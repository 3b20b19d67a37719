using System.Collections;

namespace StartupShell
{
	public class SSItemCollection:CollectionBase 
	{
		
		public SSItem this[int nIndex]
		{
			get {
				// An index out of range throws ArgumentOutOfRangeException.
				return (SSItem)List[nIndex];
			}
		}

		public SSItem Add(string name)
		{
			SSItem i = null;
			if ((i=Find(name))==null)
			{
				i = new SSItem(name);
				List.Add(i);
			}
			return i;
		}
		public void Remove(string name)
		{
			SSItem i = null;
			if ((i=Find(name))!=null)
			{
				List.Remove(i);
			}
		}
		public void Clear()
		{
			List.Clear();
		}
		/// <summary>
		/// Returns the item whose id is name, or null when the list holds none. Names are matched
		/// exactly, case included, against id.
		/// </summary>
		public SSItem Find(string name)
		{
			foreach (SSItem i in this)
			{
				if (i.id == name)
					return i;
			}
			return null;
		}
	}
}
