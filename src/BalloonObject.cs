/*
 * Moves a balloon sideways across the screen and handles its pop when clicked. While it is both
 * spawned and in the Updating state, Update moves it at a horizontal speed picked at random. Once
 * it passes the edge it is heading toward, Reposition gives it a new speed, color, facing and
 * side, taking its spawn point from BalloonsManager. A click pops it: the pop animation plays, the
 * carried item is handed to physics, and the balloon reports itself to
 * BalloonsManager.BalloonClick. Start leaves the balloon stopped and unspawned, so it only moves
 * after Play(true) is called and Spawned is set.
 */
using UnityEngine;

public class BalloonObject : MonoBehaviour 
{
    private enum State { Updating, Stopped };

    [SerializeField]
    private bool flipImages;

    [SerializeField]
    private float[] horizontalSpeeds;

    [SerializeField]
    private Color[] possibleColors;

    [SerializeField]
    private SpriteRenderer image;
    public SpriteRenderer Image
    {
        get { return image; }
        set { image = value; }
    }

    [SerializeField]
    private GameObject carriedItem;
    public GameObject CarriedItem
    {
        get { return carriedItem; }
        set { carriedItem = value; }
    }

    private PolygonCollider2D itemCollider2D;
    private Rigidbody2D itemRigidbody2D;
    private BoxCollider2D collider2d;
    private bool belongs;
    public bool Belongs
    {
        get { return belongs; }
        set { belongs = value; }
    }

    private float leftEdge;
    public float LeftEdge
    {
        get { return leftEdge; }
        set { leftEdge = value; }
    }

	private float rightEdge;
	public float RightEdge
    {
        get { return rightEdge; }
        set { rightEdge = value; }
    }

    private float goal;
    public float Goal
    {
        get { return goal; }
        set { goal = value; }
    }

    private bool isAlive;
    public bool IsAlive
    {
        get { return isAlive; }
        set { isAlive = value; }
    }

    private bool spawned;
    public bool Spawned
    {
        get { return spawned; }
        set { spawned = value; }
    }

    private State state;
	private float horizontalSpeed;

	private Animator anim;

    #region Base Methods

    private void Awake()
    {
        anim = GetComponent<Animator>();

        collider2d = GetComponent<BoxCollider2D>();
        
        // Awake needs carriedItem to be set, with a PolygonCollider2D on it or a child and a
        // Rigidbody2D on it. The item stays inert (collider off, body asleep) until DetachItem.
        itemCollider2D = carriedItem.GetComponentInChildren<PolygonCollider2D>();
        itemRigidbody2D = carriedItem.GetComponent<Rigidbody2D>();

        itemCollider2D.enabled = false;
        itemRigidbody2D.Sleep();
    }

	private void Start()
	{
		state = State.Stopped;
		spawned = false;
		Reposition();
	}

	private void Update()
	{
		if (state == State.Stopped || !spawned)
        {
            return;
        }

        // Speed is in world units per second along x.
        transform.position = new Vector3(transform.position.x + Time.deltaTime * horizontalSpeed, transform.position.y, transform.position.z);

		// The edge is checked only in the direction of travel. A balloon placed beyond the right
		// edge but moving left is not repositioned straight away.
		if ((transform.position.x > rightEdge && horizontalSpeed > 0f) ||
		    (transform.position.x < leftEdge && horizontalSpeed < 0f))
        {
            Reposition();
        }		
	}

	public void Reposition ()
	{
        // This turns back on the collider that OnMouseDown switched off, so a reused balloon can
        // be clicked again.
        collider2d.enabled = true;

		// Random.Range with ints excludes the upper bound, so any index can be picked. Both arrays
		// must hold at least one entry.
		horizontalSpeed = horizontalSpeeds[Random.Range(0, horizontalSpeeds.Length)];
		Image.color = possibleColors[Random.Range(0, possibleColors.Length)];

		if (flipImages)
		{
			// Random.Range(1,11) returns 1 to 10, so values 6 to 10 give an even chance of each
			// facing.
			if(Random.Range(1,11) > 5)
			{
				transform.localScale = new Vector3(1f, 1f, 1f);
			}
			else
			{
				transform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}


        // GameManager.Inst must be a BalloonsManager here, because spawner is used without a
        // check.
        var spawner = GameManager.Inst as BalloonsManager;
        // A negated speed means leftward travel, and that case gets RandomSpawnPosition(false).
        // Rightward travel gets RandomSpawnPosition(true).
        if (Random.Range (1, 11) > 5) {
            horizontalSpeed *= -1f;
            transform.position = spawner.RandomSpawnPosition (false);
        }
        else
        {
            transform.position = spawner.RandomSpawnPosition(true);
        }
	}

	public void Play (bool play)
	{
        if (play)
        {
            state = State.Updating;
        } 
        else
        {
            state = State.Stopped;
        }
	}

    private void OnMouseDown()
    {
        // Clicks on a stopped balloon are ignored. Because a pop sets Stopped, each balloon is
        // reported to BalloonClick at most once until Play(true) is called again.
        if (state == State.Stopped)
        {
            return;
        }

        Pop();
        collider2d.enabled = false;
        state = State.Stopped;
        (GameManager.Inst as BalloonsManager).BalloonClick(this);
    }

	public void SetLayerOrders (int order)
	{
		Image.sortingOrder = order;
		// The carried item must have a SpriteRenderer. It is drawn one order above the balloon so
		// it appears in front.
		carriedItem.GetComponent<SpriteRenderer>().sortingOrder = order + 1;
	}

	private void Resume ()
	{
		state = State.Updating;
	}

	private void Pop ()
	{
        IsAlive = false;
		anim.SetTrigger("pop");
		DetachItem();
	}

	private void Deactivate ()
	{
		gameObject.SetActive(false);
	}

	private void DetachItem ()
	{
		// Unparenting frees the item from the balloon's transform, so its woken rigidbody can move
		// on its own.
		carriedItem.transform.parent = null;
        itemCollider2D.enabled = true;
        itemRigidbody2D.WakeUp();
    }

    #endregion
}
