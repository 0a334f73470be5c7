/*
 * Runs a balloon round: it builds one balloon per game item, releases them one at a time, judges
 * each click and scores once no wanted balloon is left. LoadDataCoroutine creates the balloons,
 * loads their sprites and shuffles them. It then sets the max score and shows the help screen.
 * Entering the Start state launches SpawnBalloons and moves straight to Playing. SetState also
 * pauses or resumes every balloon. BalloonClick and Wrong share failedAnswers and _answerCount,
 * which set the final score, and Restart destroys everything spawned so the next load starts
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class BalloonsManager : GameManager
{
    [SerializeField]
    private float waitTimeEnd = 1.5f;

    [SerializeField, Header("Balloons\' Manager")]
    GameObject balloonPrefab;
    [SerializeField]
    Transform balloonsParent;
    [SerializeField]
    TextMeshProUGUI categoryText;
    /// <summary>
    /// Must hold at least two entries, because RandomSpawnPosition draws depth between element 0
    /// and element 1.
    /// </summary>
    [SerializeField]
    float[] zDistances;
    [SerializeField]
    float leftEdge;
    [SerializeField]
    float rightEdge;
    [SerializeField]
    float goal;
    [SerializeField, Header("Audio")]
    AudioClip fxPop;
    [SerializeField]
    AudioClip fxMiss;

    [SerializeField, Header("Game variables")]
    float timeBetweenSpawns = 1.0f;
    [SerializeField]
    float spawnVerticalSeparation = 1.0f;
    /// <summary>
    /// Both percentages are measured down from the top of the viewport. Start turns 0.4 into
    /// viewport height 0.6 and 0.1 into 0.9, so the minimum spawn line sits lower on screen than
    /// the maximum line.
    /// </summary>
    [SerializeField]
    float verticalMinSpawnPercentage = 0.4f;
    [SerializeField]
    float verticalMaxSpawnPercentage = 0.1f;
    [SerializeField]
    string categoryPrefix = "Pincha los globos que no sean de: ";
    

    public float LeftEdge { get => leftEdge; set => leftEdge = value; }
    public float RightEdge { get => rightEdge; set => rightEdge = value; }
    public float Goal { get => goal; set => goal = value; }

    private static BalloonsManager _game;
    public static BalloonsManager Game
    {
        get
        {
            // The as cast leaves _game null when the active manager is a different GameManager
            // subclass, and then it is tried again on the next access.
            if (_game == null) _game = Inst as BalloonsManager;
            return _game;
        }
    }

    private List<BalloonObject> balloons;
    private List<GameObject> droppedItems;

    private bool _finishedLoading;

    /// <summary>
    /// Starts as the number of items whose value is false and serves as the max score. At round end
    /// BalloonClick subtracts failedAnswers from it, and the next load resets it to zero.
    /// </summary>
    private int _answerCount;
    int failedAnswers;

    Vector3 verticalMinSpawn;
    Vector3 VerticalMaxSpawn;
    /// <summary>
    /// Last position handed out by RandomSpawnPosition. It is shared by all calls so that
    /// consecutive spawns stay apart vertically.
    /// </summary>
    Vector3 oldPos = Vector3.zero;

    private void Start()
    {
        // Spawn heights are fixed once from the main camera, and only their y is read later.
        verticalMinSpawn = Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMinSpawnPercentage, 0));
        VerticalMaxSpawn = Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMaxSpawnPercentage, 0));
    }

    protected override void SetState(State aState)
    {
        base.SetState(aState);
        // Runs after the base call so the loop and the Start check read the newly set _state.
        // Balloons play in Start or Playing and pause in any other state.
        if (balloons.Count > 0)
        {
            foreach (var b in balloons)
            {
                b.Play(_state == State.Playing || _state == State.Start);
            }
        }

        if (_state == State.Start)
        {
            // The nested SetState(Playing) runs the Play loop a second time with true.
            StartCoroutine(SpawnBalloons());
            SetState(State.Playing);
        }
    }

    public override IEnumerator LoadDataCoroutine()
    {
        _finishedLoading = false;

        if (balloons == null) balloons = new List<BalloonObject>();
        if (droppedItems == null) droppedItems = new List<GameObject>();

        categoryText.text = categoryPrefix + _data.title;
        CCourse.GameItem[] items = _data.items;

        _answerCount = 0;
        foreach (CCourse.GameItem gameItem in items)
        {
            GameObject go = Instantiate(balloonPrefab, balloonsParent);
            BalloonObject balloon = go.GetComponent<BalloonObject>();
            balloon.Belongs = gameItem.value;
            // Only items whose value is false add to _answerCount.
            if(!balloon.Belongs)            
                _answerCount++;            

            // Waits for the image load before configuring the balloon, so items are handled
            // strictly one after another.
            yield return GlobalValues.GetImage(gameItem.image, (aSprite) =>
            {
                balloon.CarriedItem.GetComponent<SpriteRenderer>().sprite = aSprite;
            });

            balloon.LeftEdge = leftEdge;
            balloon.RightEdge = rightEdge;
            balloon.IsAlive = true;
            balloon.Reposition();
            balloons.Add(balloon);

            yield return null;
        }
        // Sorting on a random key shuffles the list, so spawn order differs from item order.
        balloons = balloons.OrderBy(x => Random.value).ToList();

        // Max score and the help screen are set only after every item is built and shuffled.
        SetMaxScore(_answerCount);
        SetState(State.HelpScreen);
        _finishedLoading = true;
    }

    private IEnumerator SpawnBalloons()
    {
        if (_state != State.Start && _state != State.Playing) yield return null;

        // One balloon appears every timeBetweenSpawns seconds, in shuffled order. Sorting orders
        // step by two, so indexes 0, 1 and 2 get 0, 2 and 4.
        for (int i = 0; i < balloons.Count; i++)
        {
            balloons[i].gameObject.SetActive(true);
            balloons[i].Spawned = true;
            balloons[i].Reposition();
            balloons[i].SetLayerOrders(i * 2);
            yield return new WaitForSeconds(timeBetweenSpawns);
        }
    }

    /// <summary>
    /// Picks a point on the chosen edge, with a random height between the two spawn lines and a
    /// random depth from zDistances. A height strictly within spawnVerticalSeparation of the
    /// previous result is redrawn recursively. For example, with oldPos.y 2 and separation 1, any y
    /// between 1 and 3 is retried.
    /// </summary>
    public Vector3 RandomSpawnPosition(bool fromLeftEdge)
    {
        Vector3 newPost = Vector3.zero;
        if (fromLeftEdge)
            newPost = new Vector3(leftEdge, Random.Range(verticalMinSpawn.y, VerticalMaxSpawn.y), Random.Range(zDistances[0], zDistances[1]));
        else
            newPost = new Vector3(rightEdge, Random.Range(verticalMinSpawn.y, VerticalMaxSpawn.y), Random.Range(zDistances[0], zDistances[1]));

        if(newPost.y < oldPos.y+spawnVerticalSeparation && newPost.y > oldPos.y - spawnVerticalSeparation)
        {
            newPost = RandomSpawnPosition(fromLeftEdge);
        }

        // After recursion the outer call stores the inner accepted result, so only an accepted
        // position becomes the next reference.
        oldPos = newPost;

        return newPost;
    }

    /// <summary>
    /// Counts a miss that has no balloon attached and gives the same negative feedback as a wrong
    /// click.
    /// </summary>
    public void Wrong()
    {
        failedAnswers++;
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
    }

    public void BalloonClick(BalloonObject balloon)
    {
        // Every clicked balloon's item is tracked, right or wrong, so that Restart can destroy it.
        droppedItems.Add(balloon.CarriedItem);
        // A balloon whose Belongs is false is a miss. Its item is armed to vanish on its next
        // collision, and the end-of-round check is skipped.
        if (!balloon.Belongs)
        {
            failedAnswers++;
            GameUI.Inst.feedbackSystem.ShowCorrectFeedback(false);
            balloon.CarriedItem.GetComponent<ItemSelfdestruct>().SetSelfdestruct(true);
            return;
        }
        GameUI.Inst.feedbackSystem.ShowCorrectFeedback(true);

        bool noBalloonsLeft = true;
        // The round ends when no balloon with Belongs true still reports IsAlive. The clicked
        // balloon must already report false for this check to pass.
        foreach(BalloonObject b in balloons)
        {
            if(b.Belongs && b.IsAlive)
            {
                noBalloonsLeft = false;
            }
        }

        if(noBalloonsLeft)
        {
            // If failures reach the count, one retry answer is registered. Otherwise one right
            // answer is registered per remaining count, so a count of 5 with 2 failures registers
            // 3.
            if(failedAnswers >= _answerCount) RegisterRetryAnswer();
            else
            {
                _answerCount -= failedAnswers;
                for(int i = 1; i <= _answerCount; i++)
                {
                    RegisterRightAnswer();
                }
            }

            // EndGame waits waitTimeEnd seconds after the last feedback.
            GlobalValues.ExecuteAfterTime(() =>
            {
                SetState(State.EndGame);
            }, waitTimeEnd);
        }
    }

    public override void Restart()
    {
        // Spawned objects are cleared before base.Restart. failedAnswers is reset here, while
        // _answerCount is reset by the next load.
        for(int i = 0; i < balloons.Count; i++)
        {
            Destroy(balloons[i].gameObject);
        }
        balloons.Clear();

        for (int i = 0; i < droppedItems.Count; i++)
        {
            Destroy(droppedItems[i]);
        }
        droppedItems.Clear();

        failedAnswers = 0;
        base.Restart();
    }

    /// <summary>
    /// Draws an editor outline of the spawn band: lines at both spawn heights between the edges,
    /// and lines along each edge. Heights are recomputed from the camera because the values cached
    /// in Start exist only in play.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(
            new Vector3(leftEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMinSpawnPercentage, 0)).y),
            new Vector3(rightEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMinSpawnPercentage, 0)).y));

        Gizmos.DrawLine(
            new Vector3(leftEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMaxSpawnPercentage, 0)).y),
            new Vector3(rightEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMaxSpawnPercentage, 0)).y));

        Gizmos.DrawLine(
            new Vector3(leftEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMinSpawnPercentage, 0)).y),
            new Vector3(leftEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMaxSpawnPercentage, 0)).y));

        Gizmos.DrawLine(
            new Vector3(rightEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMinSpawnPercentage, 0)).y),
            new Vector3(rightEdge, Camera.main.ViewportToWorldPoint(new Vector3(0, 1 - verticalMaxSpawnPercentage, 0)).y));
    }
}
