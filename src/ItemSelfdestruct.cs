/*
 * Once an item is armed with SetSelfdestruct(true), its next 2D collision plays a sound, spawns a
 * particle at its position and deactivates it. Unarmed items ignore collisions.
 */
using UnityEngine;

public class ItemSelfdestruct : MonoBehaviour
{
    [SerializeField]
    GameObject particle;
    [SerializeField]
    AudioClip clipWrong;

    bool selfdestruct;
    public void SetSelfdestruct(bool aBool)
    {
        selfdestruct = aBool;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (selfdestruct)
        {
            RhoTools.Audio.AudioManager.PlayFX(clipWrong);
            Instantiate(particle, transform.position, Quaternion.identity);
            gameObject.SetActive(false);
        }
    }
}
