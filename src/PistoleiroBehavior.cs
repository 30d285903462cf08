/*
 * An NPCBehavior that looks up the object tagged Player at Start. When LeveiDano is called, it
 * activates FeedDano if one is assigned.
 */
using UnityEngine;

public class PistoleiroBehavior : NPCBehavior
{
    public GameObject FeedDano;
    public GameObject Prego;
    // Start is called before the first frame update
    void Start()
    {
        Prego = GameObject.FindGameObjectWithTag("Player");
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
        base.Update();
    }

    public override void LeveiDano()
    {
        if (FeedDano != null)
        {
            FeedDano.SetActive(true);
        }
    }
}
