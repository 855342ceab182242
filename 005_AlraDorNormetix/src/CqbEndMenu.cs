using UnityEngine;

namespace AlraDor.Normetix
{
  /// <summary>
  /// The CQB end menu adds nothing to the base menu.
  /// </summary>
  public class CqbEndMenu : DrillEndMenuBase
  {
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
  }
}
