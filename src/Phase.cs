/// <summary>
/// Five values, Phase0 to Phase4, implicitly numbered from 0.
/// </summary>
internal enum Phase { Phase0, Phase1, Phase2, Phase3, Phase4 }
