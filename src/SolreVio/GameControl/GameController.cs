/*
 * Runs one game session as a state machine over closed, init, setup, playing and ended, and
 * announces each transition through static events so listeners need no reference to the instance.
 * Public calls such as SetupGame, StartGame, RestartGame, OpenGame and CloseGame pick a route from
 * currentState and lead into protected virtual hooks that change the state and fire the events.
 * Pausing and ending are tied together: an unpause can wait for every onUnpausingGame listener to
 * confirm, and an end requested while paused waits for that unpause before it happens. Once the
 * end is done, the call it interrupted runs again. Score and play time are kept here too.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace SolreVio.GameControl
{
public class GameController : SingletonBehaviour<GameController>
{
    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check, and UnpauseGame
    /// counts on that extra entry in the invocation list.
    /// </summary>
    public static event Action onOpenGame = delegate {};
    public static event Action onCloseGame = delegate {};
    public static event Action onSetupGame = delegate {};
    public static event Action onStartGame = delegate {};
    public static event Action onPauseGame = delegate {};
    public static event Action<Action> onUnpausingGame = delegate {};
    public static event Action onUnpausedGame = delegate {};
    public static event Action onEndGame = delegate {};
    public static event Action<int> onScoreChange = delegate {};

    public enum GameState
    {
        closed,
        init,
        setup,
        playing,
        ended
    }

    protected bool gamePaused;
    protected int unpauseConfirmsLeft;
    /// <summary>
    /// EndGame fills this when the game must unpause first, and afterEnding then holds the call to
    /// run again once that deferred end has happened.
    /// </summary>
    protected EventArgs endingArgs;
    protected Action afterEnding;

    public bool openOnStart = true;

    public GameState currentState {get; protected set;}

    public float gameTime {get; protected set;}
    protected int gameScore;

    public float scoreMultiplier = 1f;

    public bool isPlaying{get{return (currentState == GameState.playing) && !paused;}}
    /// <summary>
    /// Setting this goes through PauseGame or UnpauseGame, so it does nothing unless the game is
    /// playing.
    /// </summary>
    public bool paused {get{return gamePaused;} set{if (value) {PauseGame();} else {UnpauseGame();}}}
    public bool endingGame {get; protected set;}
    public int score {get{return gameScore;} set{SetScore(value);}}

    private void Awake ()
    {
        InitGame();
    }

    private void Start ()
    {
        // Awake has set init, so this is skipped only if the game was started before Start ran.
        if (currentState != GameState.playing)
        {
            if (openOnStart)
            {
                SetupGame();
            }
            else
            {
                CloseGame();
            }
        }
    }

    protected virtual void InitGame ()
    {
        currentState = GameState.init;
    }


    /// <summary>
    /// A closed game opens first, and opening sets it up. Init goes to setup, and playing or ended
    /// restarts. Setup is left alone.
    /// </summary>
    public void SetupGame ()
    {
        if (currentState == GameState.closed)
        {
            OpenGame();
        }
        else if (currentState == GameState.init)
        {
            SetGame();
        } else  if (currentState == GameState.playing
                    || currentState == GameState.ended)
        {
            RestartGame();
        }
        
    }
    
    protected virtual void SetGame ()
    {
        gamePaused = false;
        gameScore = 0;
        gameTime = 0f;
        
        currentState = GameState.setup;

        onSetupGame();
    }    


    public void StartGame ()
    {
        if ((currentState == GameState.init) || (currentState == GameState.closed))
        {
            SetupGame();
        }
        else if (currentState == GameState.playing || currentState == GameState.ended)
        {
            RestartGame();
            // If the restart is waiting on an unpause, StartGame replaces RestartGame as the
            // pending call. When it runs again it finds the game ended, so it restarts and then
            // starts.
            if (endingGame) { afterEnding = StartGame; return; }
        }

        StartedGame();
    }

    protected virtual void StartedGame ()
    {
        currentState = GameState.playing;
        onStartGame();
    }

    
    public void PauseGame ()
    {
        if (currentState != GameState.playing) { return; }
 
        if (gamePaused == false)
        {
            PausedGame();
        }
    }

    protected virtual void PausedGame ()
    {
        gamePaused = true;
        
        onPauseGame();
    }

    public void UnpauseGame ()
    {
        if (currentState != GameState.playing) { return; }
 
        if (gamePaused)
        {
            // The invocation list includes the empty default delegate, so a length of 3 means two
            // real listeners and two awaited confirmations. With no listeners the unpause happens
            // at once.
            if (onUnpausingGame.GetInvocationList().Length > 1)
            {
                unpauseConfirmsLeft = onUnpausingGame.GetInvocationList().Length - 1;
                onUnpausingGame(ConfirmUnpause);
            }
            else
            {
                UnpausedGame();
            }
        }
    }

    protected void ConfirmUnpause ()
    {
        unpauseConfirmsLeft--;

        if (unpauseConfirmsLeft == 0)
        {
            UnpausedGame();
        }
    }

    protected virtual void UnpausedGame ()
    {
        gamePaused = false;
        onUnpausedGame();

        // An EndGame requested while paused finishes here, after the unpause events, and then the
        // start, restart, open or close that asked for it goes on.
        if (endingGame)
        {
            EndGame(endingArgs);
            // The flag is cleared before the pending call runs, so that call's own endingGame
            // check lets it continue.
            endingGame = false;
            Action then = afterEnding;
            afterEnding = null;
            then?.Invoke();
        }
    }


    public void EndGame ()
    {
        EndGame(null);
    }

    protected void EndGame (EventArgs endingArguments)
    {
        if (currentState != GameState.playing) { return; }

        // UnpauseGame either completes at once, ending the game before this returns, or leaves
        // endingGame set so the caller can register afterEnding.
        if (gamePaused)
        {
            endingGame = true;
            endingArgs = endingArguments;
            UnpauseGame();
        }
        else
        {
            EndedGame(endingArguments);   
        }
    }

    protected virtual void EndedGame (EventArgs endingArguments)
    {
        currentState = GameState.ended;
        onEndGame();
    }


    public void RestartGame ()
    {
        if (currentState == GameState.playing)
        {
            EndGame();
            if (endingGame) { afterEnding = RestartGame; return; }
        }
        
        if (currentState == GameState.ended)
        {
            // Only an ended game is cleared and set up again; init and setup are left as they are.
            RestartedGame();
        }
    }

    protected virtual void RestartedGame ()
    {
        ClearGame();
        SetupGame();
    }


    public virtual void ClearGame ()
    {
        currentState = GameState.init;
    }


    public void OpenGame ()
    {
        if (currentState == GameState.playing)
        {
            EndGame();
            if (endingGame) { afterEnding = OpenGame; return; }
            ClearGame();
        }

        currentState = GameState.init;
        
        onOpenGame();

        SetupGame();
    }
    
    public void CloseGame ()
    {
        if (currentState == GameState.playing)
        {
            EndGame();
            if (endingGame) { afterEnding = CloseGame; return; }
            ClearGame();
        }

        currentState = GameState.closed;
        onCloseGame();
    }


    public void SetScore (int score)
    {
        int oldScore = gameScore;

        gameScore = score;

        // The change is reported as a difference, so 10 to 25 gives +15, and no scoreMultiplier is
        // applied.
        ScoreChanged(gameScore - oldScore);
    }

    public void AddScore (int add)
    {
        // The value is rounded up after the multiplier: 3 at 1.5 gives 4.5 and then 5, while -3
        // gives -4.5 and then -4.
        add = (int)Mathf.Ceil(add * scoreMultiplier);
        gameScore += add;

        ScoreChanged(add);
    }

    protected virtual void ScoreChanged (int change)
    {
        onScoreChange(change);
    }

    private void Update ()
    {
        GameTimeUpdate();
    }

    protected virtual void GameTimeUpdate ()
    {
        if (currentState == GameState.playing && !paused)
        {
            gameTime += Time.deltaTime;
        }
    }
}
}
