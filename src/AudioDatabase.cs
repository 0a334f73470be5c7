/*
 * Name-to-AudioClip lookup asset that uses the generic cached name table unchanged.
 */
using UnityEngine;

public class AudioDatabase : CacheDatabase<AudioClip> { }
