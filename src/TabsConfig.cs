using System;
using UnityEngine;

/// <summary>
/// Sprites and content of each tab.
/// </summary>
[CreateAssetMenu(menuName = "Data/Tab data")]
public class TabsConfig : ScriptableObject {
    public Tab[] tabs;

    [Serializable]
    public class Tab {
        public Sprite normalSprite;
        public Sprite selectedSprite;
        public GameObject content;
    }
}
