/*
 * Shows a statue's paint progress, held in value (normally 0 to 1), which SprayPaint raises. Each
 * frame the mesh colour moves from dark to bright and smoothness falls as value rises. Once value
 * reaches 1, the outline gets highlightColor and an effect on the shared envMat grows. Below 1,
 * the effect is reset and value decays whenever nothing raised it since the last frame. origin
 * picks which of three property slots in envMat this statue drives.
 */
using UnityEngine;
using System;

public class Transformable : MonoBehaviour
{
    [SerializeField]
    private Color dark = Color.black;
    [SerializeField]
    private Color bright = Color.white;
    [SerializeField]
    private Color highlightColor = Color.white;
    public Material envMat;
    [SerializeField]
    private float reverseSpeed;
    public float concentration;
    float prevValue = -1f;
    public bool increase;
    Color clr;

    public float value;

    [SerializeField] private float effectSize;
    [SerializeField] private float effectLength;
    float effectCurrent;

    [SerializeField, Range(1, 3)] private int origin;

    void Start()
    {
        value = 0;
        // Only r, g and b are lerped in Update, so alpha stays that of dark.
        clr = dark;

        if (origin == 1)
            envMat.SetVector("Vector3_CF7B0BC3", transform.Find("Origin").position);
        else if (origin == 2)
            envMat.SetVector("Vector3_F95CE22", transform.Find("Origin").position);
        else
            envMat.SetVector("Vector3_9BA0CA16", transform.Find("Origin").position);
    }

    void Update()
    {
        clr.r = Mathf.Lerp(dark.r, bright.r, value);
        clr.g = Mathf.Lerp(dark.g, bright.g, value);
        clr.b = Mathf.Lerp(dark.b, bright.b, value);

        transform.GetComponent<MeshRenderer>().material.SetFloat("_Smoothness", 1 - value);
        transform.GetComponent<MeshRenderer>().material.color = clr;

        if (value >= 1)
        {
            transform.Find("StatueOutline").GetComponent<MeshRenderer>().material.SetColor("Color_6947B314", highlightColor);

            if (origin == 1)
                envMat.SetFloat("Vector1_3CDE126B", Mathf.Lerp(0, effectSize, effectCurrent));
            else if (origin == 2)
                envMat.SetFloat("Vector1_A1682D30", Mathf.Lerp(0, effectSize, effectCurrent));
            else
                envMat.SetFloat("Vector1_4BB1DF8A", Mathf.Lerp(0, effectSize, effectCurrent));
            // Grows from 0 to 1 over effectLength seconds; with 2 s it reaches 0.5 after 1 s. The
            // lerp above uses the value from before this step.
            effectCurrent = Mathf.Min(1, effectCurrent + Time.deltaTime / effectLength);
        }
        else
        {
            if (origin == 1)
                envMat.SetFloat("Vector1_3CDE126B", 0);
            else if (origin == 2)
                envMat.SetFloat("Vector1_A1682D30", 0);
            else
                envMat.SetFloat("Vector1_4BB1DF8A", 0);

            // An unchanged value since the last frame means no spray, so it drops by reverseSpeed
            // per frame and never below 0. At 0, prevValue is set to -1 so this comparison cannot
            // match.
            if(value == prevValue)
            {
                value = Mathf.Max(0, value - reverseSpeed);
            }

            if(value == 0)
            {
                prevValue = -1f;
            }
            else
            {
                prevValue = value;
            }
        }
    }
}
