// Where a track's music comes from, as the track server's id_origine; 0 means absent (PlayTrack maps it to SOUNDCLOUD).
public enum ImportMusicMethod { SOUNDCLOUD = 1, ITUNES = 2 }
