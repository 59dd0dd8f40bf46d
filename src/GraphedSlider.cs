/*
 * Wraps a Unity Slider that always runs 0 to 1 and exposes a separate value in the range minValue
 * to maxValue. Setting value takes a 0 to 1 position, clamps it, shapes it through valueCurve and
 * scales it into that range. The result is stored and onValueChanged is raised only when it
 * differs from the stored value. normalisedSliderValue reads and writes the underlying slider's
 * position directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
public class GraphedSlider : MonoBehaviour {

    [System.Serializable]
    public class SliderEvent : UnityEvent<float> { }

    [SerializeField]
    private float m_MinValue = 0;
    [SerializeField]
    private float m_MaxValue = 1;
    /// <summary>
    /// The curve maps a position (0–1) to a fraction (0–1). The default linear curve makes the
    /// mapping proportional.
    /// </summary>
    public AnimationCurve valueCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [Space]
    [SerializeField]
    private SliderEvent m_OnValueChanged = new SliderEvent();

    private Slider m_Slider;

    [SerializeField]
    private float m_Value;

    public float minValue
    {
        get { return m_MinValue; }
        set {
            SetPropertyUtility.SetStruct(ref m_MinValue, value);
        }
    }

    public float maxValue
    {
        get { return m_MaxValue; }
        set {
            SetPropertyUtility.SetStruct(ref m_MaxValue, value);
        }
    }

    /// <summary>
    /// The incoming value is treated as a position, not a result. With min 0, max 30000 and a
    /// linear curve, 0.5 gives 15000, and 2 clamps to 1, giving 30000.
    /// </summary>
    public float value {
        get { return m_Value; }
        set {
            value = DeNormalize(valueCurve.Evaluate(Mathf.Clamp01(value)));
            if (value == m_Value)
                return;
            m_Value = value;
            if(onValueChanged != null)
            onValueChanged.Invoke(value);
        }
    }

    public float normalisedSliderValue {
        get { return slider.value; }
        set {
            slider.value = value;
        }
    }

    public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

    /// <summary>
    /// The Slider is fetched once and then cached. RequireComponent ensures one is present.
    /// </summary>
    private Slider slider {
        get
        {
            if (m_Slider == null)
                m_Slider = GetComponent<Slider>();
            return m_Slider;
        }
    }

    /// <summary>
    /// Bounds are set before value so that the scaling uses them. The same val is passed to value,
    /// which clamps it to 0–1, and to the slider, whose range is then 0–1.
    /// </summary>
    public void Initialise(float minVal, float maxVal, float val) {
        minValue = minVal;
        maxValue = maxVal;
        value = val;

        slider.minValue = 0;
        slider.maxValue = 1;
        slider.wholeNumbers = false;
        slider.value = val;
    }

    private float Normalize(float val) {
        if (Mathf.Approximately(minValue, maxValue))
            return 0;
        return Mathf.InverseLerp(minValue, maxValue, val);
    }

    /// <summary>
    /// Linear scaling from a fraction to a range. For example, with min 10 and max 20, 0.3 gives
    /// 13.
    /// </summary>
    private float DeNormalize(float val) {
        return (val * (maxValue - minValue)) + minValue;
    }
}
