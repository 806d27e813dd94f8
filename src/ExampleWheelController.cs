/*
 * Spins a rigidbody wheel about its local x axis from the arrow keys and passes its spin rate to a
 * motion-vector material.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;

    public Renderer motionVectorRenderer;

    Rigidbody m_Rigidbody;

    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises Unity's lower default cap so the wheel can reach high spin rates.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(acceleration * -1, 0f, 0f), ForceMode.Acceleration);
        else if (Input.GetKey(KeyCode.DownArrow))
            m_Rigidbody.AddRelativeTorque(new Vector3(acceleration * 1, 0f, 0f), ForceMode.Acceleration);

        // For example, an angular velocity x of -40 gives 0.4, which the clamp below cuts to 0.25.
        var amount = -m_Rigidbody.angularVelocity.x / 100;

        if (motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(amount, -0.25f, 0.25f));
    }

    static class Uniforms
    {
        internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
    }
}
