/*
 * Moves an object sideways every frame at a constant signed speed. Once it has drifted past the
 * edge it is heading toward by the margin, it is put back just beyond the opposite edge, so it
 * keeps looping. The edges are read once from GameManager at start, and the starting x is picked
 * at random between them.
 */
using UnityEngine;

public class MovingCloud : MonoBehaviour
{
    [SerializeField]
    private float speeed = 0.1f;
    [SerializeField]
    private float edgeRepositionDistance = 1;

    private float leftEdge;
    private float rightEdge;

    // Start is called before the first frame update
    void Start()
    {
        leftEdge = GameManager.Inst.LeftScreenEdge;
        rightEdge = GameManager.Inst.RightScreenEdge;
        transform.position = new Vector3(UnityEngine.Random.Range(leftEdge, rightEdge), transform.position.y, transform.position.z);
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = new Vector3(transform.position.x + (Time.deltaTime * speeed), transform.position.y, transform.position.z);
        // Only the edge in the direction of travel is tested, so an object on the trailing side is
        // left alone. With a speed of 0 neither branch runs.
        if(transform.position.x > (rightEdge+ edgeRepositionDistance) && speeed > 0)
        {
            Reposition();
        }
        else if(transform.position.x < (leftEdge - edgeRepositionDistance) && speeed < 0)
        {
            Reposition();
        }
    }

    private void Reposition()
    {        
        if (speeed > 0)
        {
            transform.position = new Vector3((leftEdge - edgeRepositionDistance), transform.position.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3((rightEdge + edgeRepositionDistance), transform.position.y, transform.position.z);
        }
    }
}
