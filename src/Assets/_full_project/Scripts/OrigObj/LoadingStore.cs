/*
 * Keeps static previous and queued scene indices across scene loads; QueueNextLevel sets both, and
 * GetAndAutoClearQueuedIndex hands out the queued index once, resetting it to -1.
 */
using UnityEngine;

public class LoadingStore {
  /// <summary>
  /// -1 means no level; readers accept only indices from 0 up to the scene count.
  /// </summary>
  private static int m_PreviousLevelIndex = -1;
  private static int m_QueuedLevelIndex = -1;
    
  public static int PreviousLevelIndex { get { return m_PreviousLevelIndex; } }
  public static int QueuedLevelIndex { get { return m_QueuedLevelIndex; }
                                       set { } }

  public static void QueueNextLevel(int prevIndex, int nextIndex) {
    m_PreviousLevelIndex = prevIndex;
    m_QueuedLevelIndex = nextIndex;
  }

  public static int GetAndAutoClearQueuedIndex() {
    int result = QueuedLevelIndex;
    m_QueuedLevelIndex = -1;
    return result;
  }
}
