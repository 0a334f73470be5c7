/*
 * Specializes CacheDatabase for GameObject entries, adding no members.
 */
using UnityEngine;

public class GameObjectDatabase : CacheDatabase<GameObject>
{
}
