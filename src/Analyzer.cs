/*
 * Chooses the sprite of a mixing display from the two power states fed into its slots, one slot
 * per Receiver. Receivers call setReceiverState with their slot index during each physics step
 * that a pipe end overlaps them, and with BLANK when it leaves. Every call recomputes the sprite
 * at once. Start builds the slot array and finds the renderer, so calls that arrive before Start
 * runs would fail.
 */
using UnityEngine;

public class Analyzer : MonoBehaviour
{
    public Sprite analyzerBlank;
    public Sprite analyzerBlue;
    public Sprite analyzerGreen;
    public Sprite analyzerRed;
    public Sprite analyzerPurple;
    public Sprite analyzerCyan;
    public Sprite analyzerGold;

    /// <summary>
    /// Slot 0 and slot 1; an index outside 0..1 passed to setReceiverState throws
    /// IndexOutOfRangeException.
    /// </summary>
    private Modulator.PowerState[] receiverStates;

    private SpriteRenderer sprite;

    private void Start()
    {
        receiverStates = new Modulator.PowerState[2];
        receiverStates[0] = Modulator.PowerState.BLANK;
        receiverStates[1] = Modulator.PowerState.BLANK;
        sprite = GetComponentInChildren<SpriteRenderer>();
    }
    
    public void setReceiverState(int index, Modulator.PowerState newState)
    {
        // The state is stored before the sprite is recomputed, so setPowerState sees the new pair.
        receiverStates[index] = newState;
        setPowerState();
    }

    /// <summary>
    /// Each mixed pair is checked in both orders, so the slots are interchangeable: slot 0 RED with
    /// slot 1 GREEN gives the same gold sprite as GREEN then RED, and BLANK with BLUE shows plain
    /// blue.
    /// </summary>
    public void setPowerState()
    {
        // The checks are independent, and pairs that none of them match, such as the same colour
        // on both slots, leave the previous sprite.
        if ((receiverStates[0] == Modulator.PowerState.BLANK) && (receiverStates[1] == Modulator.PowerState.BLANK))
        {
            sprite.sprite = analyzerBlank;
        }

        if (((receiverStates[0] == Modulator.PowerState.BLANK) && (receiverStates[1] == Modulator.PowerState.BLUE)) || ((receiverStates[0] == Modulator.PowerState.BLUE) && ( receiverStates[1] == Modulator.PowerState.BLANK)))
        {
            sprite.sprite = analyzerBlue;
        }

        if ( ((receiverStates[0] == Modulator.PowerState.BLANK) && (receiverStates[1] == Modulator.PowerState.GREEN)) || ((receiverStates[0] == Modulator.PowerState.GREEN) && (receiverStates[1] == Modulator.PowerState.BLANK)))
        {
            sprite.sprite = analyzerGreen;
        }

        if (((receiverStates[0] == Modulator.PowerState.BLANK) && (receiverStates[1] == Modulator.PowerState.RED)) || ((receiverStates[0] == Modulator.PowerState.RED) && (receiverStates[1] == Modulator.PowerState.BLANK)))
        {
            sprite.sprite = analyzerRed;
        }
            
        if (((receiverStates[0] == Modulator.PowerState.BLUE) && (receiverStates[1] == Modulator.PowerState.RED)) || ((receiverStates[0] == Modulator.PowerState.RED) && (receiverStates[1] == Modulator.PowerState.BLUE)))
        {
            sprite.sprite = analyzerPurple;
        }

        if (((receiverStates[0] == Modulator.PowerState.BLUE) && (receiverStates[1] == Modulator.PowerState.GREEN)) || ((receiverStates[0] == Modulator.PowerState.GREEN) && (receiverStates[1] == Modulator.PowerState.BLUE)))
        {
            sprite.sprite = analyzerCyan;
        }

        if (((receiverStates[0] == Modulator.PowerState.GREEN) && (receiverStates[1] == Modulator.PowerState.RED)) || ((receiverStates[0] == Modulator.PowerState.RED) && (receiverStates[1] == Modulator.PowerState.GREEN)))
        {
            sprite.sprite = analyzerGold;
        }
    }
}
