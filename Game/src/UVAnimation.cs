/*
 * Holds a precomputed list of atlas cell positions and steps through it one frame per call,
 * forward, backward or ping-pong, counting loops against loopCycles. Sprite drives it by calling
 * Reset, then PlayInReverse if wanted, then GetNextFrame as time passes.
 */
using UnityEngine;

public class UVAnimation {

    /// <summary>
    /// Number of extra passes after the first; -1 loops forever.
    /// </summary>
    public int loopCycles;
    public bool loopPingPong;
    public float framerate;

    private Vector2[] frames;
    private int curFrame = 0;
    private int numLoops = 0;
    private int stepDir = 1;

    public UVAnimation() { }

    /**
     * @param start    The lower left UV coordinate to start from for the start of the animation
     * @param cellSize The UV size of each frame
     * @param cols     The number of columns in the atlas
     * @param rows     The number of rows in the atlas
     * @param totalCells   The number of cells to animate, or zero for all (rows*cols) cells.
     * @param fps     The framerate of the animation
     */
    public static UVAnimation Factory(Vector2 start, Vector2 cellSize,
        int cols, int rows, int totalCells, float fps)
    {
        UVAnimation anim = new UVAnimation();
        anim.BuildAnim(start, cellSize, cols, rows, totalCells, fps);
        return anim;
    }

    public static Vector2 CellSizeFromColsRows(int cols, int rows)
    {
        // 8 columns and 4 rows give cells of (0.125, 0.25) in UV space.
        return new Vector2(1 / (float)cols, 1 / (float)rows);
    }

    public override string ToString()
    {
        string s = "UVAnimation: ";
        foreach (Vector2 v in frames) s += v;
        return s;
    }

    public int CurrentFrame { get { return curFrame; } }

    /// <summary>
    /// Covers one pass only, so 64 frames at 30 fps take about 2.13 s; loops are not included.
    /// </summary>
    public float TimeToComplete { get { return frames.Length / framerate; } }

    public void Reset()
    {
        curFrame = 0;
        stepDir = 1;
        numLoops = 0;
    }

    public void PlayInReverse()
    {
        stepDir = -1;
        curFrame = frames.Length - 1;
    }

    /**
     * Get the next frame 
     * @return false iff the animation is completely finished
     */
    public bool GetNextFrame(ref Vector2 uv)
    {
        if (curFrame + stepDir >= frames.Length || curFrame + stepDir < 0)
        {
            // In ping-pong mode the turn at the far end does not count as a loop; only the return
            // to the start does.
            if (stepDir > 0 && loopPingPong)
            {
                stepDir = -1;
                curFrame += stepDir;
                uv = frames[curFrame];
                return true;
            }

            // With three frames, no ping-pong and loopCycles 0, the calls after Reset yield frames
            // 1 and 2, then false.
            if (numLoops >= loopCycles && loopCycles != -1)
            {
                return false;
            }
            numLoops++;
            if (loopPingPong)
            {
                stepDir *= -1;
                curFrame += stepDir;
            }
            else
            {
                curFrame = 0;
            }
            uv = frames[curFrame];
            return true;
        }
        curFrame += stepDir;
        uv = frames[curFrame];
        return true;
    }

    private Vector2[] BuildAnim(Vector2 start, Vector2 cellSize,
                                int cols, int rows, int totalCells,
                                float fps)
    {
        this.framerate = fps;

        // Zero means use every cell of the grid.
        if (totalCells == 0) totalCells = cols * rows;

        this.frames = new Vector2[totalCells];

        for (int i = 0; i < totalCells; i++)
        {
            int column = i % cols;
            int row = i / cols;

            // Rows are flipped because UV v grows upward, so frame 0 is the top-left cell; in an 8
            // by 8 grid, frame 9 lands at (0.125, 0.75).
            row = rows - row - 1;

            Vector2 thisFrame = new Vector2(column * cellSize.x, row * cellSize.y);

            frames[i] = thisFrame - start;
        }
        return this.frames;
    }
}
