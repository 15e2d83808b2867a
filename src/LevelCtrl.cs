/*
 * Shows one level tile's status from the saved PlrLevel once on Start. Below needLevel the tile
 * reads Blocked, at needLevel Progress and above it Completed. Each status uses the sprite and
 * colour at index 0, 1 or 2 respectively. Without the saved key, the tile keeps its scene setup.
 */
using UnityEngine;
using System.Collections;

public class LevelCtrl : MonoBehaviour {

    public int needLevel;

    public TextMesh statusText;
    public SpriteRenderer fader;
    public Sprite[] textures;
    public Color[] colors;

    int curLevel;

    IEnumerator Start() {

        if (PlayerPrefs.HasKey("PlrLevel"))
        {
            curLevel = PlayerPrefs.GetInt("PlrLevel");

            if (curLevel < needLevel)
            {
                fader.sprite = textures[0];
                statusText.text = "Blocked";
                statusText.color = colors[0];
            }
            else if (curLevel == needLevel)
            {
                fader.sprite = textures[1];
                statusText.text = "Progress";
                statusText.color = colors[1];
            }
            else if (curLevel > needLevel)
            {
                fader.sprite = textures[2];
                statusText.text = "Completed";
                statusText.color = colors[2];
            }
            
            yield return null;
        }
	}
}
