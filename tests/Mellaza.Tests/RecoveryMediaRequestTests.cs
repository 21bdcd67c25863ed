/*
 * Runs the requirement-list handler directly and checks which media types it offers, in what
 * order, and that USB takes one piece.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mellaza.Units;
using Xunit;

namespace Mellaza.Tests
{
    public class RecoveryMediaRequestTests
    {
        [Fact]
        public void RequirementListOffersEachMediaTypeInThePagesOrder()
        {
            DoWorkEventArgs e = new DoWorkEventArgs(null);
            Director.Worker_GetRecoveryMediaRequirement(null, e);

            List<RecoveryMediaRequirement> list = Assert.IsType<List<RecoveryMediaRequirement>>(e.Result);
            Assert.Equal(new[]
                {
                    RecoveryMediaRequirement.MEDIA_TYPE.USB_FLASH_DRIVE,
                    RecoveryMediaRequirement.MEDIA_TYPE.DVD,
                    RecoveryMediaRequirement.MEDIA_TYPE.DVD_DL,
                    RecoveryMediaRequirement.MEDIA_TYPE.BD,
                },
                list.Select(r => r.MediaType).ToArray());
            // The USB entry is 1 whatever the image size, since the RecoveryMediaRequirement
            // constructor returns before looking at any capacity.
            Assert.Equal(1, list[0].MediaCount);
        }
    }
}
