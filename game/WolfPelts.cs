/*
 * Holds the available pelts named by textureNames. Start loads a "_thumb" texture for each name
 * for GetThumbs to return. The setters apply a chosen texture or tint to a wolf and record it in
 * peltIndex or peltColor.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class WolfPelts : MonoBehaviour
{
	public string[] textureNames;

	private Texture2D[] thumbs;

	public int peltIndex;

	public Color peltColor;

	public WolfPelts()
	{
		peltIndex = 0;
		peltColor = Color.grey;
	}

	public void SetPeltTexture(int peltNum, Transform wolf)
	{
		// The texture is applied to every SkinnedMeshRenderer under the wolf, and Resources.Load
		// runs once per renderer.
		System.Collections.IEnumerator enumerator = wolf.GetComponentsInChildren(typeof(SkinnedMeshRenderer)).GetEnumerator();
		while (enumerator.MoveNext())
		{
			SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)RuntimeServices.Coerce(enumerator.Current, typeof(SkinnedMeshRenderer));
			skinnedMeshRenderer.material.mainTexture = (Texture)Resources.Load(textureNames[RuntimeServices.NormalizeArrayIndex(textureNames, peltNum)]);
		}
		peltIndex = peltNum;
	}

	public void SetPeltColor(Color peltColor, Transform wolf)
	{
		// Only the first SkinnedMeshRenderer found is tinted, unlike the texture setter above.
		SkinnedMeshRenderer skinnedMeshRenderer = (SkinnedMeshRenderer)wolf.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		skinnedMeshRenderer.material.color = peltColor;
		this.peltColor = peltColor;
	}

	public Texture2D[] GetThumbs()
	{
		return thumbs;
	}

	public void Start()
	{
		thumbs = new Texture2D[textureNames.Length];
		for (int i = 0; i < textureNames.Length; i = checked(i + 1))
		{
			thumbs[i] = (Texture2D)Resources.Load(textureNames[i] + "_thumb");
		}
	}

	public void DestroyPelts()
	{
	}

	public void Main()
	{
	}
}
