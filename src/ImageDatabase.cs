/*
 * A Sprite-typed CacheDatabase that can be created from the Data/Image Database asset menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Image Database")]
public class ImageDatabase : CacheDatabase<Sprite>
{
}
