using UnityEngine;
using UnityEngine.UI;

// Clase que controla el libro que sale al adivinar
public class CTriviaBook : MonoBehaviour
{
    // Imagen
    [SerializeField] private Image _image;

    // Imagenes de libros
    [SerializeField] private Sprite[] _sprites;

    [SerializeField] private Animator anim;

    [SerializeField] private AudioSource fx;

    private void Start() {
        // Asignar sprite aleatoreo
        _image.sprite = _sprites[Random.Range(0, _sprites.Length)];

        // Random de rotación
        if (Random.value < 0.5f)
            transform.localScale = new Vector3(-1, 1, 1);
    }

    public void Fail() {
        anim.SetTrigger("out");
    }
    public void Kill()
    {
        Destroy(gameObject);
    }

    public void PlaySound()
    {
        fx.Play();
    }
}
