// Stand-in for the maker's cross-promotion service (MoreGameManager): the package list comes from
// Resources/Data/MoreGames.txt instead of the maker's server, and every image is a blank texture.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoreGameManager : SA.Common.Pattern.Singleton<MoreGameManager>
{
    public List<MoreGamePackage> moreGamePackages = new List<MoreGamePackage>();

    public Texture2D mainBGTexture;
    public Texture2D closeBGTexture;
    public Texture2D moreBGTexture;
    public Texture2D startBGTexture;
    public Texture2D itemBackBGTexture;
    public Texture2D gotItTexture;

    // One line per package: Android package, iOS app id, image URL, separated by tabs. Lines
    // starting with '#' are comments.
    public IEnumerator Initialize()
    {
        mainBGTexture = new Texture2D(2, 2);
        closeBGTexture = new Texture2D(2, 2);
        moreBGTexture = new Texture2D(2, 2);
        startBGTexture = new Texture2D(2, 2);
        itemBackBGTexture = new Texture2D(2, 2);
        gotItTexture = new Texture2D(2, 2);

        moreGamePackages.Clear();

        TextAsset data = Resources.Load("Data/MoreGames") as TextAsset;
        if (data != null)
        {
            foreach (string line in data.text.Split('\n'))
            {
                string row = line.TrimEnd('\r');
                if (row.Trim().Length == 0 || row.StartsWith("#"))
                    continue;

                string[] cols = row.Split('\t');
                MoreGamePackage package = new MoreGamePackage();
                package.aosPackage = cols[0];
                package.iosAppID = cols[1];
                package.imageURL = cols[2];
                package.itemBGTexture = new Texture2D(2, 2);
                moreGamePackages.Add(package);
            }
        }

        yield break;
    }
}
