/*
 * Applies a level's theme by setting its road texture on both road materials and its background
 * texture on the background material; Start registers the instance and applies it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Theme
{
  public Texture road;
  public Texture bg;
}

public class ThemeManager : MonoBehaviour
{

  public List<Theme> themes;
  public Material roadMaterial;
  public Material bgMaterial;
  public Material roadHorizontalMaterial;

  public static ThemeManager instance;
  void Start()
  {
    instance = this;
    SetLevelTheme();

  }

  public void SetLevelTheme()
  {
    // Themes cycle from index 0 at level 1, so with 3 themes level 4 maps to (4-1)%3 = 0.
    Theme theme = themes[((LevelParameters.UserLevel - 1) % themes.Count)];

    roadHorizontalMaterial.mainTexture = theme.road;
    roadMaterial.mainTexture = theme.road;

    bgMaterial.mainTexture = theme.bg;
  }

}
