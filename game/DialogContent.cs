/*
 * Serializable data for one dialog: heading, body text asset and button label.
 */
using System;
using UnityEngine;

[Serializable]
public class DialogContent
{
    public string headingText;

    public TextAsset bodyText;

    public string buttonText;

    public void Main()
    {
    }
}
