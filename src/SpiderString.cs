using UnityEngine;

/// <summary>
/// A strand deactivates itself disapearTime seconds after it is enabled.
/// </summary>
public class SpiderString : MonoBehaviour
{
    public float disapearTime=2;
    private float disapearTimer;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        disapearTimer += Time.deltaTime;
        if (disapearTimer > disapearTime)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Insect")
        {
            collision.gameObject.GetComponent<Movement>().PlayerDead();
            EventHandler.CallProgressChangeEvent(3);
        }
    }
}
