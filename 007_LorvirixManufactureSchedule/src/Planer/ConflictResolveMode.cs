namespace Lorvirix.Manufacture.Schedule.Planer
{
    /// <summary>
    /// How a brick is placed when its own resource has no free time for all of it.
    /// </summary>
    public enum ConflictResolveMode
    {
        /// <summary>The brick needs a free slot for its whole duration.</summary>
        DontCrossOverLoads,

        /// <summary>A slot for setup and one cycle is enough; the rest is split, also onto other allowed resources.</summary>
        SplitBetweenResources
    }
}
