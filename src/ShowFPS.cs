using UnityEngine;

public class ShowFPS : MonoBehaviour
{
    public UnityEngine.UI.Text text;
    public float deltaTime = 0.0f;

    // Use this for initialization
    void Start()
    {
        text.color = Color.green;
    }

    // Update is called once per frame
    void Update()
    {
        // Moving average with weight 0.1. Starting from 0, a first frame of 0.02 s gives 0.002,
        // which shows 500.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;

        text.text = Mathf.Ceil(fps).ToString();
    }
}
