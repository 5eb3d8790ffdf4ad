// Stand-in for the WebGL Speech Detection plug-in (UnityWebGLSpeechDetection): the proxy to the
// browser's speech recognition. Plain stand-in: the proxy is always available, and what the
// microphone hears is handed in by the host or a test with ONE call,
// ProxySpeechDetectionPlugin.Hear(transcript, isFinal), which raises the detection-result
// listeners on the next frame. The plug-in itself is not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityWebGLSpeechDetection
{
    [Serializable]
    public class SpeechRecognitionAlternative
    {
        public string transcript;
        public float confidence;
    }

    [Serializable]
    public class SpeechRecognitionResult
    {
        public SpeechRecognitionAlternative[] alternatives;
        public bool isFinal;
    }

    [Serializable]
    public class DetectionResult
    {
        public SpeechRecognitionResult[] results;
    }

    /// <summary>A listener for detection results; returning true stops later listeners.</summary>
    public delegate bool DelegateHandleDetectionResult(DetectionResult detectionResult);

    public interface ISpeechDetectionPlugin
    {
        bool IsAvailable();
        void SetLanguage(string language);
        void AddListenerOnDetectionResult(DelegateHandleDetectionResult listener);
        void ManagementLaunchProxy();
    }

    public class ProxySpeechDetectionPlugin : ISpeechDetectionPlugin
    {
        static readonly ProxySpeechDetectionPlugin instance = new ProxySpeechDetectionPlugin();
        readonly List<DelegateHandleDetectionResult> listeners = new List<DelegateHandleDetectionResult>();
        string language;

        public static ProxySpeechDetectionPlugin GetInstance() { return instance; }

        public bool IsAvailable() { return true; }
        public void SetLanguage(string language) { this.language = language; }
        public void AddListenerOnDetectionResult(DelegateHandleDetectionResult listener)
        {
            if (listener != null) listeners.Add(listener);
        }
        public void ManagementLaunchProxy() { Debug.Log("Speech proxy: launch requested"); }

        /// <summary>The microphone hears a transcript: on the next frame every listener gets a
        /// detection result with it as the one alternative (final unless isFinal is false).
        /// Listeners of destroyed objects are dropped.</summary>
        public static void Hear(string transcript, bool isFinal = true)
        {
            var result = new DetectionResult
            {
                results = new[]
                {
                    new SpeechRecognitionResult
                    {
                        isFinal = isFinal,
                        alternatives = new[] { new SpeechRecognitionAlternative { transcript = transcript, confidence = 1f } },
                    },
                },
            };
            Loop.Post(() =>
            {
                instance.listeners.RemoveAll(l => l.Target is UnityEngine.Object o && o == null);
                foreach (DelegateHandleDetectionResult l in instance.listeners.ToArray())
                    if (l(result)) break;
            });
        }
    }
}
