// Stand-in for the KKSpeech plug-in (KKSpeech): the device speech recognizer, used here only for
// the microphone permission. Plain stand-in: the permission the user would give is
// SpeechRecognizer.standInStatus (Authorized unless the host or a test sets another);
// RequestAccess answers every SpeechRecognizerListener in the scene with it on the next frame.
// Recognition itself comes through UnityWebGLSpeechDetection. The plug-in itself is not rebuilt.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace KKSpeech
{
    public enum AuthorizationStatus { Authorized, Denied, NotDetermined }

    [Serializable]
    public class AuthorizationCallback : UnityEvent<AuthorizationStatus> { }

    public class SpeechRecognizerListener : MonoBehaviour
    {
        public AuthorizationCallback onAuthorizationStatusFetched = new AuthorizationCallback();
    }

    public static class SpeechRecognizer
    {
        /// <summary>The microphone permission on this machine (the user's answer to RequestAccess).</summary>
        public static AuthorizationStatus standInStatus = AuthorizationStatus.Authorized;

        public static bool ExistsOnDevice() { return true; }
        public static AuthorizationStatus GetAuthorizationStatus() { return standInStatus; }
        public static void RequestAccess()
        {
            Loop.Post(() =>
            {
                foreach (SpeechRecognizerListener l in UnityEngine.Object.FindObjectsOfType<SpeechRecognizerListener>())
                    l.onAuthorizationStatusFetched.Invoke(standInStatus);
            });
        }
        public static void StopIfRecording() { }
    }
}
