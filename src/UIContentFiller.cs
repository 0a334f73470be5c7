/*
 * In demo mode, creates one carousel per ordered course, up to maxCoursesInOrder, under the scroll
 * area at startup.
 */
using UnityEngine;
using DG.Tweening;

public class UIContentFiller : MonoBehaviour
{
    public bool useDemo;
    public int maxCoursesInOrder;
    public AllCourses allCourses;
    public IntVariable firstSiblingIndex;
    public CompartidosCourses compartidos;

    public GameObject carouselPrefab;
    public GameObject scrollArea;

    public int CoursesAmount => allCourses.Value.Length;
    void Start()
    {
        if (useDemo)
        {
            var courses = allCourses.ReturnOrderedCoursesUpTo(maxCoursesInOrder);
            Debug.Log("coursesto show lenght "+ courses.Length);
            for (int i = 0; i < courses.Length; i++)
            {
                var carousel = Instantiate(carouselPrefab, scrollArea.transform, false);
                // Carousels follow firstSiblingIndex in course order. For example, with index 2,
                // courses 0, 1 and 2 take siblings 3, 4 and 5, and each carousel is told its
                // position i.
                carousel.transform.SetSiblingIndex(firstSiblingIndex.Value + 1 + i);
                var contentCarousel = carousel.GetComponent<ContentCarousel>();
                contentCarousel.LoadContent(courses[i]);
                contentCarousel.SetCarouselNumber(i);
            }
        }
    } 
}
