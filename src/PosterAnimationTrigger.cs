using UnityEngine;

public class PosterAnimationTrigger : MonoBehaviour
{
    public GameObject GO;
    public Renderer Trexrenderer;
    private bool firsttime=true;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Trexrenderer.isVisible)
        {
            // Activate only once per visible stretch; losing visibility hides GO and re-arms this.
            if (firsttime)
            {
                GO.SetActive(true);
                firsttime = false;
            }
        }
        else
        {
            GO.SetActive(false);
            firsttime = true;
        }
        
    }
}
