/*
 * Base for objects the player can carry: Hold records a transform whose position Update copies
 * every frame, LetGo stops the following, and subclasses define Interact. Both play pitch-varied
 * sounds through SoundManager.instance.
 */
using UnityEngine;

public abstract class Item : MonoBehaviour
{
    public AudioClip hold;
    public AudioClip putDown;

    private Transform heldLocation;
    
    private bool held = false;

    private void Start()
    {
    }

    public void Update()
    {
        if (held)
        {
            transform.position = heldLocation.position;
        }
    }

    public virtual void Hold(Transform location)
    {
        held = true;
        heldLocation = location;
        SoundManager.instance.PlaySound(hold, true);
    }

    public void LetGo()
    {
        SoundManager.instance.PlaySound(putDown, true);
        held = false;
    }

    public abstract void Interact();
}
