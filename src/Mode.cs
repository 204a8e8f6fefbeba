/// <summary>
/// Base for game modes on one World: subclasses supply Open, Close and per-frame Update, and may
/// override the empty tap, drag, touch and item hooks. Each construction zeroes the score that all
/// modes share.
/// </summary>
public abstract class Mode
{
public bool takesInput = false;
public bool started = false;
public static int score;
public bool tutorialFinished = false;
protected World world;
public abstract void Open();
public abstract void Close();
public abstract void Update(float delta);

public Mode(World refWorld)
{
    world = refWorld;
    score = 0;
}

public virtual void DoubleTap(UnityEngine.Vector2 secondTapPos)
{
}

protected virtual void GameOver()
{
}

public virtual void SingleTap(UnityEngine.Vector2 singleTapPos)
{
}

public virtual void UseItem(int itemId)
{
}

public virtual void TouchDragged(UnityEngine.Vector2 touchDraggedPos)
{
}

public virtual void TouchUp(UnityEngine.Vector2 touchUpPos)
{
}
}
