/*
 * An NPCBehavior with no behaviour of its own; its DoDeath override only calls the base version.
 */
using UnityEngine;

public class PadreBehavior : NPCBehavior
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

    public override void DoDeath()
    {
        base.DoDeath();
    }
}
