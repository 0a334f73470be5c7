/*
 * An asset created from the Custom/Scene List menu. It pairs a scene asset reference with an int
 * for each of the book, main, deck, three games and their tutorials, map, login and loading
 * scenes.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Custom/Scene List")]
public class ScenesList : ScriptableObject
{
	/// <summary>
	/// Each Object field is followed by its matching int; nothing in this class keeps the two in
	/// step.
	/// </summary>
	public Object bookSceneAsset;
	public int book;
	public Object mainSceneAsset;
	public int main;
	public Object gameSceneAsset1;
	public int game1;
    public Object deckSceneAsset;
    public int deck;
    public Object gameTutorialSceneAsset1;
    public int gameTutorial1;
    public Object gameSceneAsset2;
    public int game2;
    public Object gameTutorialSceneAsset2;
    public int gameTutorial2;
    public Object gameSceneAsset3;
    public int game3;
    public Object gameTutorialSceneAsset3;
    public int gameTutorial3;
    public Object gameMapSceneAsset;
    public int gameMap;
    public Object loginSceneAsset;
	public int login;
	public Object loadingSceneAsset;
	public int loading;
}
