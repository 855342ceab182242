// Stand-in for UnityEngine.Animator, AnimationCurve, Keyframe, Gradient and Gizmos (Unity engine).
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    /// <summary>Keys in time order, cubic Hermite between them, held flat outside them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A public array that Evaluate reads live; Unity's keys returns a copy, so edits there
        /// must be reassigned.
        /// </summary>
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1];
                Keyframe b = keys[i];
                if (time > b.time)
                {
                    continue;
                }
                float dt = b.time - a.time;
                float t = (time - a.time) / dt;
                float t2 = t * t;
                float t3 = t2 * t;
                return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                    + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>Colour and alpha keys in time order, blended linearly.</summary>
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Color Evaluate(float time)
        {
            Color c = Sample(colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color, time);
            c.a = Sample(alphaKeys.Length, i => alphaKeys[i].time, i => new Color(0f, 0f, 0f, alphaKeys[i].alpha), time).a;
            return c;
        }

        private static Color Sample(int count, Func<int, float> timeAt, Func<int, Color> colorAt, float time)
        {
            if (count == 0)
            {
                return Color.white;
            }
            if (time <= timeAt(0))
            {
                return colorAt(0);
            }
            for (int i = 1; i < count; i++)
            {
                if (time <= timeAt(i))
                {
                    float span = timeAt(i) - timeAt(i - 1);
                    return Color.Lerp(colorAt(i - 1), colorAt(i), span <= 0f ? 1f : (time - timeAt(i - 1)) / span);
                }
            }
            return colorAt(count - 1);
        }
    }

    /// <summary>Editor-only drawing: nothing shows without the editor.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Does nothing even in the editor, where Unity draws the line in Gizmos.color.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
