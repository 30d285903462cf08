/*
 * Deactivates its own GameObject when Desativar is called; nothing else runs.
 */
using UnityEngine;

public class Desaparece : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Desativar()
    {
       this.gameObject.SetActive(false);
    }
}
