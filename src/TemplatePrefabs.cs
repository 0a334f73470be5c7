/*
 * An asset that maps template type strings to prefabs. It lists games by name, scene asset, scene
 * int and public name, and holds the page and button prefabs plus two template references.
 */
using UnityEngine;

public class TemplatePrefabs : ScriptableObject {
	[System.Serializable]
	public class TemplatePair{
		public string type;
		public GameObject prefab;
	}
	public TemplatePair[] prefabs;
	[System.Serializable]
	public class GameName{
		public string name;
		public Object sceneAsset;
		public int scene;
        public string publicName;
    }
	public GameName[] games;
	public GameObject activityButtonsPrefab;
	public GameObject pagePrefab;
	public TemplateBase basicPage;
	public GameContent gamesPage;
}
