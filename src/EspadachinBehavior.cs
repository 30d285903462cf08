/*
 * An NPCBehavior that adds nothing, forwarding Start and Update to the base enemy AI.
 */
using UnityEngine;

public class EspadachinBehavior : NPCBehavior
{
    // Start is called before the first frame update
    void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }
}
