/*
 * A carried item whose colour state follows the sound emitter it overlaps, and which can stretch a
 * pipe from itself to the player. Trigger callbacks pass a state to ChangePowerState, which stores
 * currentState and swaps the sprite and pipe material. Receivers read currentState when the pipe
 * end touches them. Interact sets player.interacting and startMovingPipeline. After that, each
 * Update redraws the pipe to the player, moves pipeEnd there and plays a stretch sound every
 * stretchInterval seconds, until X calls DoneInteracting.
 */
using UnityEngine;

public class Modulator : Item
{
    private Player player;

    public GameObject pipeEnd;

    [Header("Modulator sprites")]
    public Sprite modulatorBlank;
    public Sprite modulatorBlue;
    public Sprite modulatorGreen;
    public Sprite modulatorRed;

    [Header("Pipeline textures")]
    public Material pipeLineBlank;
    public Material pipeLineBlue;
    public Material pipeLineGreen;
    public Material pipeLineRed;

    public AudioClip stretchSound;

    public float stretchInterval = 0.3f;
    private float timeSinceLastStretch;

    private Sprite newSprite;
    private SpriteRenderer spriteRenderer;
    private LineRenderer pipeLine;

    [HideInInspector]
    public PowerState currentState = PowerState.BLANK;
    private bool startMovingPipeline = false;
    private bool movingPipeLine = false;

    public enum PowerState
    {
        BLANK,
        BLUE,
        GREEN,
        RED
    }

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        pipeLine = GetComponentInChildren<LineRenderer>();
    }

    private void Update()
    {
        // Unity calls this Update rather than Item's, so this explicit base call is what keeps a
        // held modulator following the hand.
        base.Update();

        // This is checked before movingPipeLine is set below, so the X press that started the
        // interaction cannot end it in the same frame.
        if (movingPipeLine && Input.GetKeyDown(KeyCode.X)) DoneInteracting();

        if (startMovingPipeline) 
        {
            movingPipeLine = true;
            pipeLine.SetPosition(0, transform.position);
            // The corner point takes the modulator's x and the player's y, giving an L-shaped
            // pipe: a modulator at (2,5) and a player at (6,1) give the points (2,5), (2,1),
            // (6,1).
            pipeLine.SetPosition(1, new Vector2(transform.position.x, player.transform.position.y));
            pipeLine.SetPosition(2, player.transform.position);
            pipeEnd.transform.position = player.transform.position;
        }

        if (movingPipeLine && Time.time - timeSinceLastStretch >= stretchInterval) 
        {
            SoundManager.instance.PlaySound(stretchSound, true);
            timeSinceLastStretch = Time.time;
        }
    }
    
    public override void Hold(Transform location)
    {
        base.Hold(location);

        // Collapsing all three points and the pipe end onto the modulator retracts any pipe drawn
        // earlier when it is picked up.
        pipeLine.SetPosition(0, transform.position);
        pipeLine.SetPosition(1, transform.position);
        pipeLine.SetPosition(2, transform.position);
        pipeEnd.transform.position = transform.position;
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("SoundEmitter"))
        {
            SoundEmitter se = collision.GetComponent<SoundEmitter>();
            if (se.GetIsEmitting())
            {
                // SoundType is matched by name rather than cast, because its order differs from
                // PowerState; any type besides BLUE and GREEN, such as PINK, gives RED.
                if (se.soundType == SoundEmitter.SoundType.BLUE)
                {
                    ChangePowerState(PowerState.BLUE);
                }
                else if (se.soundType == SoundEmitter.SoundType.GREEN)
                {
                    ChangePowerState(PowerState.GREEN);
                }
                else
                {
                    ChangePowerState(PowerState.RED);
                }
            }
            else
            {
                ChangePowerState(PowerState.BLANK);
            }
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("SoundEmitter"))
        {
            ChangePowerState(PowerState.BLANK);
        }
    }

    public void ChangePowerState(PowerState newPowerState)
    {
        currentState = newPowerState;
        
        if (newPowerState == PowerState.BLANK)
        {
            newSprite = modulatorBlank;
            pipeLine.material = pipeLineBlank;
        }
        else if (newPowerState == PowerState.BLUE)
        {
            newSprite = modulatorBlue;
            pipeLine.material = pipeLineBlue;
        }
        else if (newPowerState == PowerState.GREEN)
        {
            newSprite = modulatorGreen;
            pipeLine.material = pipeLineGreen;
        }
        else
        {
            newSprite = modulatorRed;
            pipeLine.material = pipeLineRed;
        }

        if (spriteRenderer.sprite != newSprite)
        {
            spriteRenderer.sprite = newSprite;
        }
    }

    public override void Interact()
    {
        player.interacting = true;
        startMovingPipeline = true;
    }

    public void DoneInteracting()
    {
        player.interacting = false;
        startMovingPipeline = false;
        movingPipeLine = false;
    }
}
