/*
 * Checks each of the two job descriptor types for its default name and that UsesMicroscope starts
 * true. It then round-trips changed values through DataContractSerializer and reads them back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Fei.Applications.Perseus.Base;
using Maps.Plugins.Data.Job;
using Maps.Plugins.Manager;
using Xunit;

namespace Maps.Plugins.Data.Tests
{
    public class JobTests
    {
        [Theory]
        [InlineData(typeof(ChamberOverviewJob), "Acquire Chamber Overview")]
        [InlineData(typeof(NavCamAcquisitionJob), "Acquire NavCam Image")]
        public void Job_DescribesItself_AndReadsBackWhenStored(Type type, string name)
        {
            var job = (JobDescriptor)Activator.CreateInstance(type);
            Assert.Equal(name, job.DisplayName);
            Assert.True(job.UsesMicroscope);

            // Both values are moved away from their defaults, so matching values after reading
            // show they were stored rather than set again by the constructor.
            job.DisplayName = "Stored";
            job.UsesMicroscope = false;
            var serializer = new DataContractSerializer(type);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, job);
            // Rewinds the stream to its start; otherwise ReadObject would begin reading where
            // WriteObject stopped writing.
            stream.Position = 0;
            var read = (JobDescriptor)serializer.ReadObject(stream);

            Assert.Equal("Stored", read.DisplayName);
            Assert.False(read.UsesMicroscope);
        }
    }
}
