// Stand-in for NGUI's UITexture: a widget drawing one texture with an optional material.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	Material mMat;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Material material { get { return mMat; } set { mMat = value; } }
}
