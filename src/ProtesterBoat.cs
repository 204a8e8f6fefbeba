/*
 * Drives a protest boat that sails in from off the left edge, holds station near x = 400 and then
 * leaves toward x = 900, where reaching the target after the wait has run out removes it through
 * the world. Deploy starts the run and Gtfo cuts the wait short. The overridden ToWayPoint and
 * Waiting steps hand control back and forth through ChangeState.
 */
using UnityEngine;

public class ProtesterBoat : Boat
{
    private const int DEFAULT_MAX_SPEED = 100;

    private const int GTFO_MAX_SPEED = 300;


    public bool active;

    public bool gtfo;

    public ProtesterBoat(World refWorld, int layer) : base(refWorld, layer)
    {
        gameObject = (GameObject)Object.Instantiate(Resources.Load("Asset-Item-Activist"));
        transform = gameObject.transform;

        // Negating the x scale mirrors the loaded prefab horizontally.
        temp = transform.localScale;
        temp.x = -temp.x;
        transform.localScale = temp;

        boatAnim = gameObject.GetComponent<tk2dAnimatedSprite>();

        // Kept inactive until Deploy, which reactivates it and resets its motion and target.
        gameObject.SetActiveRecursively(false);

        maxAccel = MAX_ACCELERATION;
        speed = 0;
        state = IDLE;
        active = false;
    }

    public void Deploy()
    {
        gtfo = false;

        gameObject.SetActiveRecursively(true);

        timeWaiting = 0f;
        velocity.Set(0f, 0f);
        acceleration.Set(0f, 0f);
        maxWaitTime = 5f;
        position.Set(-100f, World.SEA_HEIGHT);

        boatAnim.Play("greenpeace");
        spawnedLeft = true;

        target.Set(400f, World.SEA_HEIGHT);
        maxSpeed = DEFAULT_MAX_SPEED;
        active = true;
        state = TO_WAYPOINT;
    }

    /// <summary>
    /// Setting timeWaiting to the limit makes arrival at x = 900 enter WAITING first, because 5 is
    /// not greater than 5. The next Waiting tick pushes the count past the limit and retargets 900,
    /// and ToWayPoint then removes the boat.
    /// </summary>
    public virtual void Gtfo()
    {
        gtfo = true;
        timeWaiting = maxWaitTime;
        target.Set(900f, World.SEA_HEIGHT);
        maxSpeed = GTFO_MAX_SPEED;
        ChangeState(TO_WAYPOINT);
    }

    protected override void ToWayPoint()
    {
        // Arrival is a 20-unit band around the target, for example 390 to 410 for the first stop,
        // and outside it the boat keeps steering with Arrive. Inside the band an expired wait ends
        // the boat; otherwise it stops dead and waits.
        if ((position.x > target.x - 10f))
        {
            if ((position.x < target.x + 10f))
            {
                if (timeWaiting > maxWaitTime)
                {
                    world.RemoveProtesterBoat();
                }
                else
                {
                    velocity.Set(0f, 0f);
                    acceleration.Set(0f, 0f);
                    ChangeState(WAITING);
                }
            }
            else
            {
                acceleration += Arrive();
            }
        }
        else
        {
            acceleration += Arrive();
        }
    }

    protected override void Waiting(float delta)
    {
        // Frame time accumulates until it passes maxWaitTime, and then the boat heads for x = 900.
        // The count is not reset, so reaching that point removes the boat.
        timeWaiting += delta;

        if (timeWaiting > maxWaitTime)
        {
            target.Set(900f, World.SEA_HEIGHT);
            ChangeState(TO_WAYPOINT);
        }
    }
}
