// Stand-in for the SimpleSpectrum asset's SimpleSpectrum component (an audio spectrum bar display):
// state only. It keeps the AudioSource it would analyse; RebuildSpectrum would rebuild its bars,
// and no bars are made or drawn here. Own implementation of the members the game calls.
using UnityEngine;

public class SimpleSpectrum : MonoBehaviour
{
    public AudioSource audioSource;

    /// <summary>Rebuilds the bar display for the current settings (nothing to build here).</summary>
    public void RebuildSpectrum()
    {
    }
}
