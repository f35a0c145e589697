// Stand-in for Stan's Assets Google Analytics SDK client (SA.Analytics.Google.Client): builds
// Measurement Protocol hits (event, screen view, user timing). Here a hit is not sent over the
// network: it is logged with Debug.Log, and dropped while GA_Settings.Instance.IsDisabled.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SA.Analytics.Google
{
    public class Client
    {
        /// <summary>Event hit; a value below 0 means "no value".</summary>
        public void SendEventHit(string category, string action, string label = null, int value = -1, bool nonInteraction = false)
        {
            Hit hit = new Hit { Type = "event" };
            hit.Parameters.Add(new KeyValuePair<string, string>("ec", category));
            hit.Parameters.Add(new KeyValuePair<string, string>("ea", action));
            AddOptional(hit, "el", label);
            if (value >= 0)
            {
                AddOptional(hit, "ev", value.ToString());
            }
            if (nonInteraction)
            {
                AddOptional(hit, "ni", "1");
            }
            Send(hit);
        }

        /// <summary>Screen view hit for the named screen.</summary>
        public void SendScreenHit(string screenName)
        {
            Hit hit = new Hit { Type = "screenview" };
            hit.Parameters.Add(new KeyValuePair<string, string>("cd", screenName));
            Send(hit);
        }

        /// <summary>User timing hit: <paramref name="time"/> in milliseconds.</summary>
        public void SendUserTimingHit(string category, string variable, int time, string label = null)
        {
            Hit hit = new Hit { Type = "timing" };
            hit.Parameters.Add(new KeyValuePair<string, string>("utc", category));
            hit.Parameters.Add(new KeyValuePair<string, string>("utv", variable));
            hit.Parameters.Add(new KeyValuePair<string, string>("utt", time.ToString()));
            AddOptional(hit, "utl", label);
            Send(hit);
        }

        private static void AddOptional(Hit hit, string key, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                hit.Parameters.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        private void Send(Hit hit)
        {
            if (GA_Settings.Instance.IsDisabled)
            {
                return;
            }
            Debug.Log("GA hit: " + hit.Payload);
        }
    }

    /// <summary>One hit: its type, parameters and the Measurement Protocol payload it stands for.</summary>
    public class Hit
    {
        /// <summary>"event", "screenview" or "timing".</summary>
        public string Type;
        public readonly List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

        /// <summary>The hit as a Measurement Protocol query string, e.g. "v=1&amp;t=event&amp;ec=...".</summary>
        public string Payload
        {
            get
            {
                StringBuilder payload = new StringBuilder("v=1&t=").Append(Type);
                foreach (KeyValuePair<string, string> parameter in Parameters)
                {
                    payload.Append('&').Append(parameter.Key).Append('=').Append(Uri.EscapeDataString(parameter.Value ?? string.Empty));
                }
                return payload.ToString();
            }
        }

        public override string ToString()
        {
            return Payload;
        }
    }
}
