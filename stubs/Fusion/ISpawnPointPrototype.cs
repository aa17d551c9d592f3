// Stand-in for Photon Fusion (prototyping kit): the spawn point marker interface, global namespace as in the kit.
public interface ISpawnPointPrototype { }
