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

	public static class UnityRuntimeServices
	{
		/// <summary>An enumerator over any enumerable value; a single value is its own one-item list.</summary>
		public static IEnumerator GetEnumerator(object value)
		{
			if (value is IEnumerable e) return e.GetEnumerator();
			return new object[] { value }.GetEnumerator();
		}

		/// <summary>Writes a loop variable back to the collection: value types need it; references are already in place.</summary>
		public static void Update(IEnumerator enumerator, object value)
		{
		}
	}
}
