// Example: spins ExampleWheelController's wheel with the arrow keys, then gets, reuses and disposes
// MaterialFactory's materials, on the engine stand-in.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.PostProcessing;

static class Program
{
    static void Main()
    {
        // With the invariant culture the "0.##" formats print a dot as the decimal separator on
        // any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var wheel = new GameObject("Wheel");
        Rigidbody body = wheel.AddComponent<Rigidbody>();
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 300f;
        controller.motionVectorRenderer = wheel.AddComponent<Renderer>();
        int motionAmount = Shader.PropertyToID("_MotionAmount");
        foreach (KeyCode key in new[] { KeyCode.UpArrow, KeyCode.DownArrow })
        {
            Input.HoldKey(key, true);
            for (int frame = 1; frame <= 6; frame++)
            {
                Engine.Frame();
                // The third format section is used for values that round to zero, so -0.001 prints
                // as 0 rather than -0.
                Console.WriteLine("{0} frame {1}: angular velocity x {2:0.##;-0.##;0}, _MotionAmount {3:0.##}", key, frame,
                    body.angularVelocity.x, controller.motionVectorRenderer.material.GetFloat(motionAmount));
            }
            // The key is released before the next one is held, so only one arrow key is down
            // during each run of six frames.
            Input.HoldKey(key, false);
        }

        // The engine knows the shaders that the project holds; here two are registered.
        Shader.Register("Hidden/Post FX/Bloom");
        Shader.Register("Hidden/Post FX/Motion Blur");
        var factory = new MaterialFactory();
        Material bloom = factory.Get("Hidden/Post FX/Bloom");
        Console.WriteLine(bloom.name);
        Console.WriteLine(factory.Get("Hidden/Post FX/Motion Blur").name);
        Console.WriteLine("the same material again: " + ReferenceEquals(bloom, factory.Get("Hidden/Post FX/Bloom")));
        try
        {
            // Only an ArgumentException is caught here; any other exception ends the example.
            factory.Get("Hidden/Post FX/Nothing");
        }
        catch (ArgumentException e)
        {
            Console.WriteLine(e.Message);
        }
        factory.Dispose();
        // Destroy takes effect at the end of a frame, so one frame runs before bloom is compared
        // with null. The engine's == reports a destroyed object as null.
        Engine.Frame();
        Console.WriteLine("after Dispose the bloom material is destroyed: " + (bloom == null));
    }
}
