/*
 * Restarts the camera and aim dolly carts from the start of their paths, then one second later
 * sets both moving at the same speed.
 */
using Cinemachine;
using UnityEngine;

public class TrackManager : MonoBehaviour
{
    #region Fields
    [SerializeField] CinemachineDollyCart cinemachineCameraDolly;
    [SerializeField] CinemachineDollyCart cinemachineAimDolly;
    [SerializeField][Min(0)] float trackSpeed = 1;


    #endregion

    #region Methods
    public void StartTrack()
    {
        cinemachineAimDolly.m_Position = 0;
        cinemachineCameraDolly.m_Position = 0;

        // Normalized units make position 0 the start of each path whatever its length.
        cinemachineAimDolly.m_PositionUnits = CinemachinePathBase.PositionUnits.Normalized;
        cinemachineCameraDolly.m_PositionUnits = CinemachinePathBase.PositionUnits.Normalized;
        cinemachineCameraDolly.m_Speed = 0;
        cinemachineAimDolly.m_Speed = 0;

        Invoke("StartTrackDelayed", 1f);



    }
    private void StartTrackDelayed()
    {
        cinemachineCameraDolly.m_Speed = trackSpeed;
        cinemachineAimDolly.m_Speed = trackSpeed;
    }
    #endregion
}
