/* Stand-in for the intra-oral sensor's SDK library, which belongs to the device. It is built under
 * the file name IO_XRayUSB_MD_VC80.dll so that the launcher's load succeeds; the launcher calls
 * nothing in it. */
int IO_XRayUSB_MD_VC80_stand_in;
