/*
 * Serializable record for a store entry: name, active flag, file key, app id, picture and net
 * URLs, plus picture-load and sync flags.
 */
using System;

    [Serializable]
    public class StoreMoreSlotMibevel
    {
        public string       Name            = null;
        public bool         Active          = false;
        public string       FileNameKey     = null;
        public string       AppId           = null;
        public string       PicUrl          = null;
        public string       NetUrl          = null;
        public bool         IsNeedLoadPic   = false;
        public bool         IsSync          = false;
    }
