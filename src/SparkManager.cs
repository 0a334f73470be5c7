/*
 * Sets the Value of isSparkActive to false at Start. Update does nothing.
 */
using UnityEngine;

public class SparkManager : MonoBehaviour
{
    public BoolVariable isSparkActive;

    // Start is called before the first frame update
    void Start()
    {
        isSparkActive.Value = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
