/*
 * Feeds one Analyzer slot, receiverIndex, which must be 0 or 1. While a PipeEnd collider overlaps,
 * it passes that pipe's Modulator state each physics step, and it resets the slot to BLANK when
 * the pipe end leaves.
 */
using UnityEngine;

public class Receiver : MonoBehaviour
{
    public int receiverIndex;
    
    private Analyzer analyzer;

    private void Start()
    {
        analyzer = GetComponentInParent<Analyzer>();
    }

    private void Update()
    {
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("PipeEnd"))
        {
            Modulator modulator = collision.GetComponentInParent<Modulator>();
            analyzer.setReceiverState(receiverIndex, modulator.currentState);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("PipeEnd"))
        {
            analyzer.setReceiverState(receiverIndex, Modulator.PowerState.BLANK);
        }
    }
}
