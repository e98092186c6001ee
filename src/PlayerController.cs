/*
 * Singleton component whose Awake creates one PlayerInputController for other scripts to reach
 * through Instance.
 */
using UnityEngine;

public class PlayerController : Singleton<PlayerController>
{
    public PlayerInputController InputController;
    protected override void Awake()
    {
        base.Awake();
        InputController = new PlayerInputController();
    }
    private void Start()
    {
      
    }
    private void Update()
    {

    }
}
