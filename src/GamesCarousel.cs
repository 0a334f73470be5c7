using UnityEngine;

//this class is completly ready, but since we didn't have implemented any
//content of kind 'type:games' this class isn't used
public class GamesCarousel : Carousel
{
    public override void Start()
    {
        base.Start();
    }
    void Update()
    {

    }
   
}
