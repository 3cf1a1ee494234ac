/*
 * An entity kept in ApplicationDbContext's Video table; EF Core takes the Guid property ID as its
 * key by naming convention.
 */
using System;

namespace WaitApp.Remote.Service.Models
{
    public class Video
    {
        public Guid ID { get; set; }
        public string Title { get; set; }
        public string Path { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public TimeSpan Duration { get; set; }
        public byte[] Image { get; set; }
    }
}
