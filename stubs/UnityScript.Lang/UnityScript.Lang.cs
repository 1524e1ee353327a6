// Stand-in for the UnityScript runtime (UnityScript.Lang), which no registry serves: the members the scripts call.
using System.Collections;

namespace UnityScript.Lang
{
	/// <summary>UnityScript's growable, untyped array.</summary>
	public class Array : IEnumerable
	{
		readonly ArrayList items = new ArrayList();

		public int length { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Push(object value) { items.Add(value); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
	}
}
