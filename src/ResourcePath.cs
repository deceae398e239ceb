/*
 * Holds the asset folder paths used as lookup prefixes for game data, prefabs, textures, materials
 * and sounds, plus two computed absolute roots on disk.
 */
using UnityEngine;

public class ResourcePath 
{
	public const string GameDataPath		= "Data";
	public const string EffectPrefabsPath	= "Prefabs/Effect/";	// 이펙트 프리팹
	public const string UnitPrefabsPath		= "Prefabs/Unit/";		// 유닛 프리팹
	public const string UIPrefabsPath		= "Prefabs/UI/";		// UI 프리팹
    public const string ObjectPrefabsPath 	= "Prefabs/Objects/";	// 오브젝트 프리팹
	public const string TexturePath 		= "Graphics/Texture/";	// 텍스쳐
    public const string EffectUIPrefabsPath = "Prefabs/UI/Effects/";    // UI 이펙트
	public const string TowerPrefabsPath	= "Prefabs/Tower/";	// 타워
	/// <summary>
	/// Some paths end with a slash and some do not, so the string a caller gets after joining
	/// depends on which constant it uses.
	/// </summary>
	public const string StagePrefabsPath	= "Prefabs/Stage";
	
    public const string MaterialPath		= "Graphics/Materials";

	public const string BGMDataPath 		= "Sound/BGM";
	public const string SFXDataPath 		= "Sound/SFX";
    public const string PlayerItemPrefabsPath = "Prefabs/Item"; //유저 아이템
    public const string PlayerItemTexturePath = "Graphics/Texture/Items";//유저 아이템 이미지 텍스쳐
    public const string FlagTexturePath = "Graphics/Texture/WorldFlags";
    public const string PlayerIconPath = "Graphics/Texture/GooglePlayerIcon";//유저 아이콘

        
    /// <summary>
    /// Application.persistentDataPath is writable at run time, and ObjectPoolManager reads bundle
    /// files from beneath it.
    /// </summary>
    public static string PatchFileFullPathFromDisk
    {
        get
        {
            return Application.persistentDataPath;
        }

    }

    public static string PatchAttachmentsFullPath
    {
        get
        {
           // dataPath followed by "/../" points at the folder that contains the data folder, so
           // this resolves to an Attachments/android folder beside that data folder.
           return Application.dataPath + "/../Attachments/android/";
        }

    }
}
