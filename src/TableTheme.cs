/*
 * Serializable theme: an index and its array of stages.
 */
using System;

[Serializable]
public class TableTheme
{
    public int index;
    public TableStage[] stages;
}
