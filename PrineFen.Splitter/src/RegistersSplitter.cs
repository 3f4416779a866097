/*
 * Groups register blocks, each an address, size and byte content, into address windows no wider
 * than a given width, and builds each window's byte image. SplitRegisters cuts every block wider
 * than the limit into full windows plus a tail. It then sorts the remaining blocks by address and
 * packs them greedily into windows, either leaving zero-filled gaps or requiring blocks to touch.
 * CombineRegistersGroupsWithTheSameAddress folds each group whose range lies inside another group
 * into that group. A RegistersGroup's Content getter assembles bytes on demand from the
 * overlapping slice of each member's Content, leaving uncovered bytes zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrineFen.Interfaces.Configurations;

namespace PrineFen.Splitter
{
    public static class RegistersSplitter
    {
        /// <summary>
        /// Split registers for groups with required amount of registers
        /// </summary>
        /// <param name="registerInfos">Registers</param>
        /// <param name="splitNumber">Maximum amoun of registers in group</param>
        /// <returns>List of registers groups</returns>
        public static List<RegistersGroup> SplitRegisters(
            List<RegisterInfo> registerInfos, int splitNumber, bool fillWithZeros = true)
        {
            // Result list
            var registersGroups = new List<RegistersGroup>();

            // Split all blocks where Size > splitNumber
            foreach (var info in registerInfos.FindAll(x => x.Size > splitNumber))
            {
                // For Size 10 and splitNumber 4 this gives two full groups and a tail of 2, so
                // amountSplitParts is 3.
                int amountOfNewGroups = info.Size / splitNumber;
                int tail = info.Size % splitNumber;
                int amountSplitParts = amountOfNewGroups;
                if (tail > 0)
                {
                    amountSplitParts++;
                }

                int address = info.Address;
                for (int i = 0; i < amountOfNewGroups; i++)
                {
                    // Each split group holds a new RegisterInfo with the whole original address,
                    // size and content array; the group's Content getter later copies only the
                    // bytes inside its own window.
                    registersGroups.Add(
                         new RegistersGroup(address, splitNumber)
                         {
                             // Add registerInfo to new group
                             RegisterInfos = { new RegisterInfo(info.Address, info.Size, amountSplitParts, info.Content, info.AccessMode) }
                         });


                    // After the loop the address points at the tail start, which is start+8 in the
                    // example above.
                    address += splitNumber;
                }

                // Add tail group
                if (tail > 0)
                {
                    registersGroups.Add(
                        new RegistersGroup(address, tail)
                        {
                            RegisterInfos = { new RegisterInfo(info.Address, info.Size, amountSplitParts, info.Content, info.AccessMode) }
                        });

                }
            }

            // Get all blocks where Size <= splitNumber
            var groupsToCompact = registerInfos
                .FindAll(x => x.Size <= splitNumber);

            // Sort found blocks by address
            groupsToCompact.Sort((x1, x2) => x1.Address.CompareTo(x2.Address));

            // Compact the sorted blocks
            if (groupsToCompact.Count > 0)
            {
                // The first sorted block seeds the first group, and the loop below adds it as a
                // member, because its end never passes its own address plus splitNumber.
                RegistersGroup destGroup = new RegistersGroup(groupsToCompact[0].Address, groupsToCompact[0].Size);
                registersGroups.Add(destGroup);

                // With splitNumber 10 and blocks (0,2), (5,3), (12,1), the first two share a group
                // of size 8 with bytes 2..4 left zero, while (12,1) ends at 13 > 10 and opens a
                // new group at 12.
                if (fillWithZeros)
                {
                    // Build continuos registers group
                    // All free spaces between registers blocks is filled with zeros
                    // Because of this registers may merge
                    foreach (var info in groupsToCompact)
                    {
                        if (info.Address + info.Size <= destGroup.Address + splitNumber)
                        {
                            // Add registerInfo to destGroup
                            destGroup.RegisterInfos.Add(info);
                            // Size is the furthest member end minus the start, so a block lying
                            // inside earlier ones never shrinks the group.
                            destGroup.Size = destGroup.RegisterInfos.Max(x => x.Address + x.Size) - destGroup.Address;
                        }
                        else
                        {
                            var tempGr = new RegistersGroup(info.Address, info.Size);
                            tempGr.RegisterInfos.Add(info);
                            registersGroups.Add(tempGr);

                            // Swap registers group
                            destGroup = tempGr;
                        }
                    }
                }
                else
                {
                    // previousInfo starts as the first block, which is also the first visited, so
                    // the touching test passes for it.
                    RegisterInfo previousInfo = groupsToCompact[0];
                    foreach (var info in groupsToCompact)
                    {
                        // The block must also start no later than the previous block's end; in the
                        // example above (5,3) starts after 2 and so opens its own group at 5.
                        if (info.Address + info.Size <= destGroup.Address + splitNumber
                            && previousInfo.Address + previousInfo.Size >= info.Address)
                        {
                            // Add registerInfo to destGroup
                            destGroup.RegisterInfos.Add(info);
                            destGroup.Size = destGroup.RegisterInfos.Max(x => x.Address + x.Size) - destGroup.Address;
                        }
                        else
                        {
                            var tempGr = new RegistersGroup(info.Address, info.Size);
                            tempGr.RegisterInfos.Add(info);
                            registersGroups.Add(tempGr);

                            // Swap registers group
                            destGroup = tempGr;
                        }

                        previousInfo = info;
                    }
                }
            }

            // A small block's group can lie inside a split window, and combining moves its members
            // into that window.
            return CombineRegistersGroupsWithTheSameAddress(registersGroups);
        }

        private static void JoinSameBytes(List<RegisterInfo> registerInfos)
        {
            foreach (var info in registerInfos)
            {
                int startAddress = info.Address;
                int endAddress = info.Address + info.Content.Length - 1;

                for (int addr = startAddress, i = 0; addr <= endAddress; addr++, i++)
                {
                    byte currentByte = info.Content[i];
                    var infos = registerInfos.FindAll(x => x.Address <= addr && addr < x.Address + x.Content.Length);
                    infos.ForEach(x => currentByte |= x.Content[addr - x.Address]);
                    infos.ForEach(x => x.Content[addr - x.Address] = currentByte);
                }
            }
        }

        /// <summary>
        /// Works on a new list, so the caller's list keeps its entries, though the containing
        /// groups' RegisterInfos lists are appended to; a group is merged when another group's
        /// range fully contains it, not only when the start addresses match.
        /// </summary>
        public static List<RegistersGroup> CombineRegistersGroupsWithTheSameAddress(List<RegistersGroup> registersGroups)
        {
            List<RegistersGroup> resultGr = new List<RegistersGroup>();
            resultGr.AddRange(registersGroups);

            // Find groups with the same addresses and merge them
            for (int i = 0; i < resultGr.Count; i++)
            {
                var curGroup = resultGr[i];
                var minFrontCurGroup = curGroup.Address;
                var maxFrontCurGroup = curGroup.Address + curGroup.Size;

                var groupsToMerge = resultGr
                    .FindAll(x => x != curGroup 
                        && x.Address <= minFrontCurGroup && maxFrontCurGroup <= x.Address + x.Size);
                if (groupsToMerge.Count > 0)
                {
                    // The container's Address and Size stay unchanged, since the merged range
                    // already lies inside it.
                    groupsToMerge[0].RegisterInfos.AddRange(curGroup.RegisterInfos);
                    resultGr.Remove(curGroup);
                    // Stepping back rechecks the element that moved into the removed slot; of two
                    // groups with the same range, the earlier merges into the later, which then
                    // finds no container.
                    --i;
                }
            }

            return resultGr;
        }
    }

    /// <summary>
    /// Class container for registers info
    /// </summary>
    public class RegistersGroup
    {
        public RegistersGroup(int address, int size)
        {
            this.Address = address;
            this.Size = size;
            RegisterInfos = new List<RegisterInfo>();
        }

        public int Address { get; }

        public int Size { get; internal set; }

        /// <summary>
        /// A fresh zeroed array is built on every get; for odd Size with a ReadWrite last member it
        /// is one byte longer, e.g. Size 5 gives 6 bytes, and that last byte stays zero because
        /// copies are bounded by Size.
        /// </summary>
        public byte[] Content
        {
            get
            {
                // Fix bug when size is odd.
                // There is not normal byte interpriation
                var content = (this.Size % 2 != 0
                    && this.RegisterInfos != null 
                    && this.RegisterInfos.Count >= 1
                    && this.RegisterInfos[this.RegisterInfos.Count - 1].AccessMode == ERegisterAccessMode.ReadWrite)
                    ? new byte[this.Size + 1]
                    : new Byte[this.Size];

                foreach (var regInfo in this.RegisterInfos)
                {
                    // Where members overlap, the later member in the list overwrites the earlier
                    // one's bytes.
                    _copyToContent(regInfo.Address, regInfo.Content, content);
                }

                return content;
            }
        }

        public List<RegisterInfo> RegisterInfos { get; }

        /// <summary>
        /// Copies the part of sourseData that falls in [Address, Address+Size) to the matching
        /// offset in destData.
        /// </summary>
        private void _copyToContent(int sourceAddress, byte[] sourseData, byte[] destData)
        {
            // A source ending exactly at Address passes this test but gets a length of zero below.
            if (sourseData == null || sourseData.Length == 0
                || sourceAddress + sourseData.Length < this.Address || sourceAddress >= this.Address + Size)
            {
                return;
            }

            var destIndex = 0;
            var sourceIndex = 0;
            var length = 0;

            // One of the two offsets stays zero: destIndex when the source starts later,
            // sourceIndex when it starts earlier.
            if (this.Address < sourceAddress)
            {
                destIndex = sourceAddress - this.Address;
            }
            else if (this.Address > sourceAddress)
            {
                sourceIndex = this.Address - sourceAddress;
            }


            // The four cases are: source inside the window, source starting before, source
            // covering the whole window, and source starting inside but running past the end.
            if (this.Address <= sourceAddress 
                && sourceAddress + sourseData.Length <= this.Address + this.Size)
            {
                length = sourseData.Length;
            }
            else if (this.Address >= sourceAddress 
                && sourceAddress + sourseData.Length <= this.Address + this.Size)
            {
                length = sourceAddress + sourseData.Length - this.Address;
            }
            else if (this.Address >= sourceAddress
                && sourceAddress + sourseData.Length > this.Address + this.Size)
            {
                // For a window at 4 of size 4 and a source at 0 of length 10: sourceIndex 4,
                // destIndex 0, length 4, so source bytes 4..7 are copied.
                length = this.Size;
            }
            else if (this.Address <= sourceAddress
                && sourceAddress + sourseData.Length > this.Address + this.Size)
            {
                // For a window at 4 of size 4 and a source at 6 of length 5: destIndex 2, length
                // 2.
                length = this.Address + this.Size - sourceAddress;
            }

            Array.Copy(sourseData, sourceIndex, destData, destIndex, length);
        }
    }


    /// <summary>
    /// Info about register
    /// </summary>
    public class RegisterInfo
    {
        /// <summary>
        /// The copy into a group uses Content.Length, not Size, to decide how many bytes a block
        /// supplies.
        /// </summary>
        public Byte[] Content { get; }
        public int Address { get; }
        public int Size { get; }

        /// <summary>
        /// Information about how registers block splitted, this property = amount of splitted parts
        /// </summary>
        public int AmountSplitParts { get; }

        public ERegisterAccessMode AccessMode { get; set; }

        public RegisterInfo(int address, int size, int amountSplitParts, Byte[] content, ERegisterAccessMode accessMode)
        {
            this.Address = address;
            this.Size = size;
            this.AmountSplitParts = amountSplitParts;
            this.Content = content;
            this.AccessMode = accessMode;
        }

        public RegisterInfo(int address, int size, Byte[] content, ERegisterAccessMode accessMode)
            : this(address, size, 1, content, accessMode)
        {
        }

        /// <summary>
        /// With empty content the block still takes part in grouping, but _copyToContent returns
        /// early, so its range stays zero in the group's bytes.
        /// </summary>
        public RegisterInfo(int address, int size, int amountSplitParts, ERegisterAccessMode accessMode)
            : this(address, size, amountSplitParts, new Byte[0], accessMode)
        {
        }
    }
}
