/*
 * Depth on the stage: sortOrder is the object's Y times -10, rounded, kept current every frame, and
 * the Renderer draws at 1000 + sortOrder, so lower objects are drawn in front. Hits compare these
 * orders to tell whether two objects share a lane.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
    public int sortOrder;

    // Start is called before the first frame update
    void Start()
    {
        Update();
    }

    // Update is called once per frame
    void Update()
    {
        sortOrder = Mathf.RoundToInt(transform.position.y * -10);
        Renderer render = GetComponent<Renderer>();
        if (render != null)
        {
            render.sortingOrder = 1000 + sortOrder;
        }
    }
}
