/*
 * Moves the player from raw axis input, plays random footsteps at intervals, and handles picking
 * up, dropping and using items. Trigger callbacks keep focusedItem and nearItem up to date and set
 * the targetVolume of nearby sound emitters. Z picks up or drops focusedItem at handLocation, and
 * X calls its Interact. Both keys are ignored while interacting is true, which a Modulator sets in
 * Interact and clears in DoneInteracting.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public float movementSpeed;
    public Transform handLocation;
    public BoxCollider2D itemDetecter;
    
    [Header("Sound effects")]
    public AudioClip[] footsteps;
    public float footstepInterval;
    public AudioClip pickItem;
    private float timeSinceLastFootstep;
    private AudioSource audioSource;
    
    private Item focusedItem;
    private bool nearItem;
    
    public bool interacting = false;
    private bool holdingItem = false;

    private void Start()
    {
        audioSource = GetComponent<AudioSource>();
        // Starting one interval in the past lets the first step play a footstep at once.
        timeSinceLastFootstep = -footstepInterval;
    }

    private void Update()
    {
        float xInput = Input.GetAxisRaw("Horizontal");
        float yInput = Input.GetAxisRaw("Vertical");

        Vector2 moveDirection = new Vector2(xInput, yInput);
        // MoveTowards caps each step at deltaTime times movementSpeed, so diagonal input (1,1),
        // whose target is about 1.41 away, moves no faster than straight input.
        transform.position = Vector2.MoveTowards(transform.position, (Vector2)transform.position + moveDirection, Time.deltaTime * movementSpeed);

        if (moveDirection != Vector2.zero && Time.time - timeSinceLastFootstep >= footstepInterval)
        {
            SoundManager.instance.PlaySound(footsteps[Random.Range(0, footsteps.Length)], true);
            timeSinceLastFootstep = Time.time;
        }
        
        if (!interacting && !holdingItem && nearItem && Input.GetKeyDown(KeyCode.Z))
        {
            focusedItem.Hold(handLocation);
            focusedItem.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Character";
            holdingItem = true;
        }
        else if (!interacting && holdingItem && Input.GetKeyDown(KeyCode.Z))
        {
            focusedItem.LetGo();
            focusedItem.GetComponentInChildren<SpriteRenderer>().sortingLayerName = "Default";
            holdingItem = false;
        }

        if (!interacting && !holdingItem && nearItem && Input.GetKeyDown(KeyCode.X))
        {
            // This requires empty hands, so a carried item cannot be used.
            focusedItem.Interact();
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // While holding, entering or leaving another item does not change focus, so a later drop
        // still has the held item.
        if (collision.CompareTag("Item") && !holdingItem)
        {
            nearItem = true;
            focusedItem = collision.GetComponentInParent<Item>();
        }

        if (collision.CompareTag("SoundEmitter"))
        {
            print("Player near emitter");
            collision.GetComponent<SoundEmitter>().targetVolume = 0.5f;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Item") && !holdingItem)
        {
            nearItem = false;
            focusedItem = null;
        }

        if (collision.CompareTag("SoundEmitter"))
        {
            print("Player left emitter");
            collision.GetComponent<SoundEmitter>().targetVolume = 0;
        }
    }
}
