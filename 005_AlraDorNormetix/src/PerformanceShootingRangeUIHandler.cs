/*
 * Fills a statistics window with a session's shot totals, hits, misses, hit rate and scores.
 * UpdateToDefault writes zeros into the six text fields, and UpdateUI copies the values from one
 * analysis data record into the same fields.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
  public class PerformanceShootingRangeUIHandler : MonoBehaviour
  {
    //This class updates a professional window which allows the player to have
    //information about the performance of the player.

    [SerializeField] private TMP_Text totalShootsText;
    [SerializeField] private TMP_Text numberOfHitsText;
    [SerializeField] private TMP_Text numberOfMissesText;
    [SerializeField] private TMP_Text hitPercentageText;
    [SerializeField] private TMP_Text totalScoreText;
    [SerializeField] private TMP_Text averageScoreText;

    void Awake()
    {
    }

    void OnDestroy()
    {
    }

    /// <summary>
    /// Writes zeros in the same number formats UpdateUI uses, so an empty window reads 0.00% and
    /// 0.00 rather than bare zeros.
    /// </summary>
    internal void UpdateToDefault()
    {
      totalShootsText.text = 0.ToString();
      numberOfHitsText.text = 0.ToString();
      numberOfMissesText.text = 0.ToString();
      hitPercentageText.text = 0.ToString("F2") + "%";
      totalScoreText.text = 0.ToString();
      averageScoreText.text = 0.ToString("F2");
    }

    internal void UpdateUI(AnalysisManager.ShrAnalysisData profile)
    {
      totalShootsText.text = profile.totalShoots.ToString();
      numberOfHitsText.text = profile.totalHits.ToString();
      numberOfMissesText.text = profile.totalShootMisses.ToString();
      // The ratio is scaled to a percentage and shown with two decimals, e.g. 0.375 becomes
      // 37.50%.
      hitPercentageText.text = (profile.HitPercentage * 100f).ToString("F2") + "%";
      totalScoreText.text = profile.totalPoints.ToString();
      averageScoreText.text = profile.AvgPoints.ToString("F2");
    }
  }
}
