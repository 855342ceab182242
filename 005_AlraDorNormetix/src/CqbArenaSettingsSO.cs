/*
 * A ScriptableObject asset describing the arena as sectors, each a list of camera transitions that
 * names the next virtual camera, with an optional hold time. AttemptAutofill rebuilds that list
 * from the scene. It groups virtual cameras named "SectorCam" plus a number by that number, keeps
 * only the unbroken run of sectors from 1, and gives each sector its cameras sorted by name.
 */
using Cinemachine;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlraDor.Normetix
{
  [CreateAssetMenu(fileName = "CqbConfig", menuName = "ScriptableObjects/Cqb/CqbArenaConfig")]
  public class CqbArenaSettingsSO : ScriptableObject
  {
    [Serializable]
    public class CameraTransitionSettings
    {
      public string nextCameraName;
      public bool hold = false;
      [Min(0)]
      public float holdTime;

      /// <summary>
      /// Collects the names of the active virtual cameras in the loaded scenes and returns them
      /// sorted by name.
      /// </summary>
      public string[] GetCameraNames()
      {
        string[] cameraNames = null;
        try
        {
          var cameras = GameObject.FindObjectsOfType<CinemachineVirtualCamera>();
          cameraNames = new string[cameras.Length];
          for (int i = 0; i < cameras.Length; i++)
            cameraNames[i] = cameras[i].name;
        }
        catch (Exception e)
        {
          Debug.LogError("Unable to get cameras");
        }
        cameraNames = cameraNames.OrderBy(x => x).ToArray();
        return cameraNames;
      }
    }

    [Serializable]
    public class SectorTransitionSettings
    {
      [RequiredListLength(MinLength = 1)]
      public List<CameraTransitionSettings> camTransitions = new List<CameraTransitionSettings>();
    }

    [Min(1), Tooltip("How many sectors will be in cqb arena.")]
    public int sectorCount;
    public bool isInLoop = false;

    [RequiredListLength(MinLengthGetter = nameof(sectorCount), MaxLengthGetter = nameof(sectorCount))]
    public List<SectorTransitionSettings> sectorTransitions = new List<SectorTransitionSettings>();

    public void AttemptAutofill()
    {
      var cams = GameObject.FindObjectsOfType<CinemachineVirtualCamera>().Where(x => x.gameObject.name.StartsWith("SectorCam", StringComparison.OrdinalIgnoreCase)).ToArray();
      var camSortList = new Dictionary<int, List<CinemachineVirtualCamera>>();
      foreach (var cam in cams)
      {
        var nameSuffix = cam.gameObject.name;
        // Drops the first nine characters, the length of "SectorCam", so parsing starts at the
        // sector number.
        nameSuffix = nameSuffix.Remove(0, 9);
        int charIndex = 0;
        int sectorNumber = 0;
        // Reads the leading decimal digits: the suffix "12b" gives 1, then 12, and stops at 'b'. A
        // name with no leading digits yields 0 and is ignored below.
        while (charIndex < nameSuffix.Length)
        {
          int digit = nameSuffix[charIndex] - '0';
          if (digit > 9 || digit < 0)
            break;
          sectorNumber *= 10;
          sectorNumber += digit;
          charIndex++;
        }
        if (sectorNumber > 0)
        {
          if (camSortList.ContainsKey(sectorNumber))
          {
            camSortList[sectorNumber].Add(cam);
          }
          else
          {
            camSortList.Add(sectorNumber, new List<CinemachineVirtualCamera>() { cam });
          }
        }
      }
      var keyList = camSortList.Keys.ToList();
      keyList.Sort();
      // Checks that the sector numbers run 1, 2, 3 without gaps; with keys 1, 2, 4 the loop stops
      // at 4 with keyIterator at 3.
      int keyIterator = 1;
      foreach (var key in keyList)
      {
        if (key != keyIterator)
        {
          Debug.Log(string.Format("Sector index discontinuity on index: {0} expected: {1}", key, keyIterator));
          break;
        }
        keyIterator++;
      }
      // keyIterator ends one past the last consecutive sector, so stepping back gives the count: 2
      // sectors in that example, and the cameras of sector 4 are left out.
      keyIterator--;
      sectorTransitions.Clear();
      for (int i = 1; i <= keyIterator; i++)
      {
        var sortedCams = camSortList[i].OrderBy(x => x.gameObject.name).ToList();
        sectorTransitions.Add(new SectorTransitionSettings());
        foreach (var cam in sortedCams)
          sectorTransitions[sectorTransitions.Count - 1].camTransitions.Add(new CameraTransitionSettings() { nextCameraName = cam.gameObject.name });
      }
      sectorCount = keyIterator;
    }
  }
}
