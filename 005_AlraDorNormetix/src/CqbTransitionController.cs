/*
 * Moves the arena's master camera between sectors along the configured blends. Start places it at
 * one end of the first blend. NextTransition and PrevTransition use afterBlendCompleteSector and
 * the current end to pick the neighbouring blend, then queue it. Queued blends run one at a time,
 * and each finished blend raises e_OnTransitionCompleted. ReturnToStarterPosition drops the queue
 * and moves the camera back to the first blend with a dynamic blend.
 */
using Cinemachine;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
  [RequireComponent(typeof(CqbSplineCamController))]
  [RequireComponent(typeof(CqbDynamicCameraBlendController))]
  public class CqbTransitionController : SerializedMonoBehaviour, ICameraArenaConfig
  {
    public delegate void OnTransitionCompleted();

    public enum TransitionEnd
    {
      StartingPos = 1,
      EndingPos = 2
    }

    [SerializeField]
    public TransitionArenaConfigurableData _config;
    [SerializeField]
    public int currentSector;
    [SerializeField]
    public int afterBlendCompleteSector;
    [SerializeField]
    public Queue<BlendCompleteData> transitionQueue = new Queue<BlendCompleteData>();
    [SerializeField]
    public TransitionEnd transitionEnd = TransitionEnd.EndingPos;

    private CqbSplineCamController camController;
    private CqbDynamicCameraBlendController dynamicCameraBlendController;

    public event OnTransitionCompleted e_OnTransitionCompleted;

    private CinemachineVirtualCamera MasterCamera => Config.masterCamera;
    public List<CqbCameraBlend> Blends => Config.blends;
    private float DynamicBlendDuration => Config.dynamicBlendDuration;
    public bool IsInLoop => Config.isInLoop;
    private TransitionEnd DefaultTransitionPosition => Config.defaultTransitionPosition;
    public TransitionArenaConfigurableData Config => _config;
    public int AfterBlendCompleteSector => afterBlendCompleteSector;

    private void Awake()
    {
      camController = GetComponent<CqbSplineCamController>();
      // The camera controller is set up and subscribed here, so Start can already activate the
      // first blend on it.
      camController.Init(MasterCamera);
      dynamicCameraBlendController = GetComponent<CqbDynamicCameraBlendController>();
      camController.e_OnBlendFinished += OnBlendFinishedByCamController;
    }

    private void OnDestroy()
    {
      camController.e_OnBlendFinished -= OnBlendFinishedByCamController;
    }

    private void Start()
    {
      currentSector = 0;
      afterBlendCompleteSector = 0;
      transitionEnd = DefaultTransitionPosition;
      // Activates blend 0 and places the camera at the end chosen by defaultTransitionPosition;
      // transitionEnd then tells the next step which end the camera is on.
      camController.ActivateBlend(BlendCompleteData.ConstructBlendData(Blends[currentSector], 1f, false));
      if (transitionEnd == TransitionEnd.StartingPos)
      {
        camController.MoveToBlendStart();
        return;
      }
      camController.MoveToBlendEnd();
    }

    private void Update()
    {
      // Starts a queued blend whenever the controller is idle, which covers blends queued while
      // nothing was running.
      if (!camController.IsBlending && transitionQueue.Count > 0)
        camController.ExecuteBlend(transitionQueue.Dequeue());
    }

    private void OnBlendFinishedByCamController()
    {
      e_OnTransitionCompleted?.Invoke();
      // Chains the next queued blend as soon as one finishes, without waiting for Update.
      if (transitionQueue.Count > 0)
        camController.ExecuteBlend(transitionQueue.Dequeue());
    }

    public void NextTransition()
    {
      int nextBlend = 0;
      // From the end of blend k, the next move plays blend k+1; from its start, it plays blend k
      // forward. Example: at the end of blend 1, the next call plays blend 2 and sets
      // afterBlendCompleteSector to 2.
      if (transitionEnd == TransitionEnd.EndingPos)
      {
        nextBlend = afterBlendCompleteSector + 1;
        afterBlendCompleteSector++;
      }
      else
      {
        nextBlend = afterBlendCompleteSector;
      }
      if (nextBlend > Blends.Count - 1)
      {
        // Without looping, the increment is undone and nothing is queued; with looping, the index
        // wraps to blend 0.
        if (!IsInLoop)
        {
          afterBlendCompleteSector--;
          return;
        }
        nextBlend = 0;
        afterBlendCompleteSector = 0;
      }
      var blendData = BlendCompleteData.ConstructBlendData(Blends[nextBlend], 1f, false);
      transitionEnd = TransitionEnd.EndingPos;
      EnqueueBlend(blendData);
    }

    public void PrevTransition()
    {
      int prevBlend = 0;
      if (transitionEnd == TransitionEnd.StartingPos)
      {
        // Mirrors NextTransition: from the start of blend k, the previous move plays blend k-1
        // reversed; from its end, it plays blend k reversed.
        prevBlend = afterBlendCompleteSector - 1;
        afterBlendCompleteSector--;
      }
      else
      {
        prevBlend = afterBlendCompleteSector;
      }
      if (prevBlend < 0)
      {
        // At blend 0 without looping, the decrement is undone; with looping, the index wraps to
        // the last blend.
        if (!IsInLoop)
        {
          afterBlendCompleteSector++;
          return;
        }
        prevBlend = Blends.Count - 1;
        afterBlendCompleteSector = Blends.Count - 1;
      }
      var blendData = BlendCompleteData.ConstructBlendData(Blends[prevBlend], 1f, false);
      blendData.specialData.isReversed = true;
      transitionEnd = TransitionEnd.StartingPos;
      EnqueueBlend(blendData);
    }

    private void EnqueueBlend(BlendCompleteData blendToEnqueue)
    {
      transitionQueue.Enqueue(blendToEnqueue);
    }

    private void DirectToSector(int sectorIndex, TransitionEnd transitionEnd)
    {
      // Drops pending blends so that nothing queued earlier runs after the direct move.
      QueueClear();
      afterBlendCompleteSector = sectorIndex;
      this.transitionEnd = transitionEnd;
      // delta selects the point on the target blend: 1 for its ending position, 0 for its starting
      // position.
      float delta = transitionEnd == TransitionEnd.EndingPos ? 1 : 0;
      var blendData = BlendCompleteData.ConstructBlendData(Blends[sectorIndex], 1f, false);
      var dolly = MasterCamera.GetCinemachineComponent<CinemachineTrackedDolly>();
      if (camController.IsBlending)
        camController.TerminateBlend();
      Vector3 startPosition = MasterCamera.transform.position;
      // When the dolly is on a path, the start point comes from its normalized path position
      // instead of from the camera transform.
      if (dolly.m_Path != null)
        startPosition = dolly.m_Path.EvaluatePositionAtUnit(dolly.m_PathPosition, CinemachinePathBase.PositionUnits.Normalized);
      dolly.m_Path = null;
      dynamicCameraBlendController.ActivateDynamicBlend(MasterCamera, DynamicBlendDuration, startPosition, camController.GetBlendsCameraWorldPositionByDelta(blendData, delta), blendData.blend.aimPointCart, delta);
    }

    public void ReturnToStarterPosition()
    {
      DirectToSector(0, DefaultTransitionPosition);
    }

    private void QueueClear()
    {
      transitionQueue.Clear();
    }
  }

  [Serializable]
  public class TransitionArenaConfigurableData
  {
    [SerializeField]
    public CinemachineVirtualCamera masterCamera;
    public CinemachineTrackedDolly masterDolly;
    [SerializeField]
    public bool isInLoop;
    [SerializeField, RequiredListLength(MinLength = 1)]
    public List<CqbCameraBlend> blends = new List<CqbCameraBlend>();
    [SerializeField, Min(0)]
    public float dynamicBlendDuration = 3f;
    [SerializeField]
    public CqbTransitionController.TransitionEnd defaultTransitionPosition = CqbTransitionController.TransitionEnd.EndingPos;
  }
}
