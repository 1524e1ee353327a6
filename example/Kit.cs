using System;
using UnityEngine;

/// <summary>The one small helper the scene builders use to make objects, panels and blank art.</summary>
public static class Kit
{
	/// <summary>A new object under the parent, at the local position, with the components added (not yet awake).</summary>
	public static GameObject Make(string name, Transform parent, Vector3 local, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null) { go.transform.parent = parent; go.layer = parent.gameObject.layer; }
		go.transform.localPosition = local;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> setup) where T : Component
	{
		T c = go.AddComponent<T>();
		setup?.Invoke(c);
		return c;
	}

	/// <summary>Blank placeholder art: a material with a blank texture of the size.</summary>
	public static Material Art(string name, int width = 64, int height = 64)
	{
		return new Material(Shader.Find("Unlit/Transparent")) { name = name, mainTexture = new Texture2D(width, height) { name = name } };
	}

	/// <summary>A textured quad of the size with a box collider, the shape of most of the game's objects.</summary>
	public static GameObject Quad(string name, Transform parent, Vector3 local, float width, float height, string tag = "Untagged", bool collider = true)
	{
		GameObject go = Make(name, parent, local, typeof(MeshFilter), typeof(MeshRenderer));
		go.tag = tag;
		go.GetComponent<MeshFilter>().sharedMesh = Mesh.Quad();
		go.transform.localScale = new Vector3(width, height, 1);
		go.renderer.sharedMaterial = Art(name);
		if (collider) go.AddComponent<BoxCollider>();
		return go;
	}

	/// <summary>A UIPanel object (mesh, renderer, its own collider when has_collider).</summary>
	public static UIPanel Panel(string name, Transform parent, float z, float width, float height, UIPanel.Anchor anchor, UIPanel.Pivot pivot, Vector2 offset, bool collider, string tag = "Untagged", UIPanel.Units units = UIPanel.Units.ScreenHeight)
	{
		GameObject go = Make(name, parent, new Vector3(0, 0, z), typeof(MeshFilter), typeof(MeshRenderer));
		go.tag = tag;
		go.renderer.sharedMaterial = Art(name);
		UIPanel p = go.AddComponent<UIPanel>();
		p.width = width; p.height = height; p.widthUnit = units; p.heightUnit = units;
		p.anchor = anchor; p.pivot = pivot; p.offset = offset; p.offsetX = units; p.offsetY = units;
		p.has_collider = collider;
		return p;
	}

	/// <summary>Sets a field by name, public or private, as a scene file would.</summary>
	public static void Set(object target, string field, object value)
	{
		var f = target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
		f.SetValue(target, value);
	}
}
