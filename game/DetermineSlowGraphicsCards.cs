/*
 * Decides once, in Awake, whether the machine's graphics hardware should get lower detail, and
 * exposes the answer through the static isSlow. A card is flagged if the assigned detection shader
 * reports it is unsupported. It is also flagged if the lowercased vendor string contains a known
 * vendor name and the lowercased device name contains any entry from that vendor's list. Each
 * check can only set the flag, never clear it. isSlow reads the instance stored in singleton, so
 * it relies on Awake having already run.
 */
using System;
using UnityEngine;

[Serializable]
public class DetermineSlowGraphicsCards : MonoBehaviour
{
    public static DetermineSlowGraphicsCards singleton;

    public Shader shaderDetectFragmentPrograms;

    private bool lowerDetail;

    private string[] slowNvidiaCards;

    private string[] slowIntelCards;

    private string[] slowATICards;

    public DetermineSlowGraphicsCards()
    {
        lowerDetail = false;
        slowNvidiaCards = new string[11]
        {
            "asus v9520",
            "asus v9560",
            "geforce fx 51",
            "geforce fx 52",
            "geforce fx 55",
            "geforce fx 56",
            "geforce fx 57",
            "geforce fx go",
            "geforce pcx 53",
            "geforce pcx 57",
            "nv34map"
        };
        // Several entries keep a leading space or trailing character, so they match only where the
        // device name has that exact spacing or punctuation around the model number.
        slowIntelCards = new string[18]
        {
            " 915",
            " 945",
            " 965",
            " broadwater",
            " gma 900",
            " gma 950",
            " gma x3100",
            " 82815",
            " 82845",
            " 82865",
            " 82915",
            " 82945",
            " 82965",
            " 946g",
            " g33/",
            " g965",
            " q35 ",
            " q965/"
        };
        slowATICards = new string[18]
        {
            "radeon x300",
            "radeon x550",
            "radeon xpress",
            "xpress 1100",
            "xpress 1150",
            "xpress 1200",
            "abit rx300",
            "asus eax300",
            "extreme ax300",
            "extreme ax550",
            "xpress 200",
            "firegl v1100",
            "firegl v3100",
            "diamond x300",
            "diamond x550",
            "rx300 se",
            "xtasy x300",
            "xtasy x550"
        };
    }

    public static bool isSlow()
    {
        return singleton.lowerDetail;
    }

    public void Awake()
    {
        singleton = this;
        // A missing terrain or shader only logs a message. Detection continues, and the shader
        // test below is skipped when no shader is assigned.
        if (!UnityEngine.Object.FindObjectOfType(typeof(Terrain)) || !shaderDetectFragmentPrograms)
        {
            Debug.Log("Missing References in Terrain Performance!");
        }
        lowerDetail = false;
        if (shaderDetectFragmentPrograms && !shaderDetectFragmentPrograms.isSupported)
        {
            Debug.Log("Old graphics card detected");
            lowerDetail = true;
        }
        // Both strings are lowercased so they can match the lowercase lists with the
        // case-sensitive Contains.
        string deviceName = SystemInfo.graphicsDeviceName.ToLower();
        string vendor = SystemInfo.graphicsDeviceVendor.ToLower();
        if (vendor.Contains("intel") && StringContainsAny(deviceName, slowIntelCards))
        {
            Debug.Log("Slow Intel card detected");
            lowerDetail = true;
        }
        if (vendor.Contains("nvidia") && StringContainsAny(deviceName, slowNvidiaCards))
        {
            Debug.Log("Slow NVIDIA card detected");
            lowerDetail = true;
        }
        if (vendor.Contains("ati") && StringContainsAny(deviceName, slowATICards))
        {
            Debug.Log("Slow ATI card detected");
            lowerDetail = true;
        }
        if (lowerDetail)
        {
            MonoBehaviour.print("Old or slow graphics card detected");
        }
        else
        {
            MonoBehaviour.print("Modern graphics card detected");
        }
    }

    /// <summary>
    /// Returns true at the first list entry found as a substring of str, and false for an empty
    /// list.
    /// </summary>
    private static bool StringContainsAny(string str, string[] cardNames)
    {
        foreach (string cardName in cardNames)
        {
            if (str.Contains(cardName))
            {
                return true;
            }
        }
        return false;
    }

    public void Main()
    {
    }
}
