/*
 * Creates one IOFileWrapper and reads the version of the assembly containing TrackMan once, at
 * construction; each getter then returns the same stored value on every call.
 */
using Model.Integration.Content;
using LEGO.Tracking.Scripts.LEGOEducation.FileUtil;
using System;
using System.Reflection;
using LEGO.Tracking.Scripts.LEGOEducation.UnityCompatibility;
using LEGO.Tracking.Scripts.LEGOEducation.Interfaces;

namespace LEGO.Tracking
{
    public class LegoFileWrapperFactory
    {
        private readonly IFileWrapper fileWrapper;
        private readonly string trackmanVersionNumber;

        public LegoFileWrapperFactory()
        {
            this.fileWrapper = new IOFileWrapper();
            this.trackmanVersionNumber = typeof(TrackMan).Assembly.GetName().Version.ToString(3);
        }

        public IFileWrapper GetFileWrapper()
        {
            return this.fileWrapper;
        }

        public string GetVersionNumber()
        {
            return this.trackmanVersionNumber;
        }
    }
}
