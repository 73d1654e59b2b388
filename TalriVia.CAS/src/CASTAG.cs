/*
 * Declares the integer tag identifiers for the CAS code as public compile-time constants on one
 * class that has no methods and no mutable state. Every tag except the two sentinels is a private
 * block base plus an offset, and each base is derived from the one before it, so the blocks form a
 * single chain starting at 256: 256, 512, 768, 1024, 1280, 1792, 2816, 3072, 3328, 3584 and 5120.
 * No tag in a block reaches the next block's base, so tags from different blocks never collide.
 * Because the values are const, referencing assemblies compile the numbers in directly, so any
 * change here takes effect in them only after they are rebuilt.
 */
namespace TalriVia
{
    /// <summary>
    /// Summary description for CASTAG.
    /// </summary>
    public class CASTAG
    {
        // Special tag to mean "any tag"
        public const int ANY_TAG   						       = 0;

        // Special tag to mean "specified tag not found"
        public const int UNKNOWN_TAG					       = -1;

        // Tag methods
        private const int CAS_GENERIC_TAG_BASE                 = 256;
        /// <summary>
        /// The first real tag is 256 + 0 = 256. Since every block is built upward from this base,
        /// every real tag is at least 256, so the sentinels ANY_TAG (0) and UNKNOWN_TAG (-1) can
        /// never equal a real tag. This block runs from 256 to COPY_RESULT at 256 + 73 = 329, which
        /// leaves 330 to 511 unused below the next base of 512.
        /// </summary>
        public const int GET_VERSION_INFO					    = (CAS_GENERIC_TAG_BASE + 0);
        /// <summary>
        /// SET_VERSION is 257, but its reply SET_VERSION_RESULT is 256 + 45 = 301, further down the
        /// block. A reply value therefore cannot be found by adding one to a request value in
        /// general, only by using its named constant.
        /// </summary>
        public const int SET_VERSION						    = (CAS_GENERIC_TAG_BASE + 1);


        // Tags
        public const int VERSION_INFO						    = (CAS_GENERIC_TAG_BASE + 2);
        /// <summary>
        /// VERSION_MAJOR, VERSION_MINOR and VERSION_REL take the consecutive values 259, 260 and
        /// 261, directly after VERSION_INFO at 258. The separate VERSION tag further down is 304,
        /// so the two names resolve to different numbers.
        /// </summary>
        public const int VERSION_MAJOR						    = (CAS_GENERIC_TAG_BASE + 3);
        public const int VERSION_MINOR						    = (CAS_GENERIC_TAG_BASE + 4);
        public const int VERSION_REL						    = (CAS_GENERIC_TAG_BASE + 5);
        public const int COPYRIGHT							    = (CAS_GENERIC_TAG_BASE + 6);
        public const int DESCRIPTION						    = (CAS_GENERIC_TAG_BASE + 7);

        // Session Level Tags
        public const int DOMAIN_NAME						    = (CAS_GENERIC_TAG_BASE + 8);
        /// <summary>
        /// The session group keeps counting from offset 8, so DOMAIN_NAME is 264 and LOGON_PASSWORD
        /// is 265. The group headings in this block are only comments: the numbers themselves carry
        /// no group boundary.
        /// </summary>
        public const int LOGON_PASSWORD						    = (CAS_GENERIC_TAG_BASE + 9);
        public const int REMOTE_LOGON_NAME					    = (CAS_GENERIC_TAG_BASE + 10);
        public const int LOGON_NAME						        = (CAS_GENERIC_TAG_BASE + 11);
        /// <summary>
        /// LOGON is 268 and LOGON_RESULT is 269, while LOGOFF_RESULT is 270 but LOGOFF itself sits
        /// at 256 + 39 = 295. The logon request and its reply are adjacent, but the logoff request
        /// and its reply are 25 apart.
        /// </summary>
        public const int LOGON							        = (CAS_GENERIC_TAG_BASE + 12);
        public const int LOGON_RESULT						    = (CAS_GENERIC_TAG_BASE + 13);
        public const int LOGOFF_RESULT						    = (CAS_GENERIC_TAG_BASE + 14);
        /// <summary>
        /// OPEN_SESSION and OPEN_SESSION_RESULT are 271 and 272, and CLOSE_SESSION and
        /// CLOSE_SESSION_RESULT are 273 and 274. Each request is followed directly by its reply.
        /// </summary>
        public const int OPEN_SESSION						    = (CAS_GENERIC_TAG_BASE + 15);
        public const int OPEN_SESSION_RESULT				    = (CAS_GENERIC_TAG_BASE + 16);
        public const int CLOSE_SESSION						    = (CAS_GENERIC_TAG_BASE + 17);
        public const int CLOSE_SESSION_RESULT				    = (CAS_GENERIC_TAG_BASE + 18);
        /// <summary>
        /// The four NOTIFY_ tags take 275 through 278 in order: event, callback, window, pointer.
        /// NOTIFY_MESSAGE_ID, added later in the block, is 256 + 43 = 299 and is not adjacent to
        /// them.
        /// </summary>
        public const int NOTIFY_EVENT						    = (CAS_GENERIC_TAG_BASE + 19);
        public const int NOTIFY_CALLBACK					    = (CAS_GENERIC_TAG_BASE + 20);
        public const int NOTIFY_WINDOW						    = (CAS_GENERIC_TAG_BASE + 21);
        public const int NOTIFY_PTR					  		    = (CAS_GENERIC_TAG_BASE + 22);
        /// <summary>
        /// BEGIN_SECTION is 279 and END_SECTION is 280. They sit as a consecutive opening and
        /// closing pair, and CUSTOM_SECTION in the misc block (1280 + 60 = 1340) is a separate
        /// value.
        /// </summary>
        public const int BEGIN_SECTION						    = (CAS_GENERIC_TAG_BASE + 23);
        public const int END_SECTION						    = (CAS_GENERIC_TAG_BASE + 24);
        /// <summary>
        /// READY_FOR_SESSION and its reply are 281 and 282, keeping the request-then-reply order
        /// used by most named pairs in this class.
        /// </summary>
        public const int READY_FOR_SESSION					    = (CAS_GENERIC_TAG_BASE + 25);
        public const int READY_FOR_SESSION_RESULT			    = (CAS_GENERIC_TAG_BASE + 26);
        /// <summary>
        /// COMMAND is 283, STATUS 284 and STATUS_NUM 285, followed by the three DEBUG tags at 286,
        /// 287 and 288. DEBUG_RESP, further down, is 300.
        /// </summary>
        public const int COMMAND							    = (CAS_GENERIC_TAG_BASE + 27);
        public const int STATUS								    = (CAS_GENERIC_TAG_BASE + 28);
        public const int STATUS_NUM							    = (CAS_GENERIC_TAG_BASE + 29);
        public const int DEBUG								    = (CAS_GENERIC_TAG_BASE + 30);
        public const int DEBUG_DOMAIN						    = (CAS_GENERIC_TAG_BASE + 31);
        public const int DEBUG_SERVER						    = (CAS_GENERIC_TAG_BASE + 32);

        // These are considered "CASTEST" tags... may be moved and/or duplicates
        // are probably redundant...
        public const int FILE_READ						        = (CAS_GENERIC_TAG_BASE + 33);
        /// <summary>
        /// FILE_SEND is 290, one above FILE_READ at 289. These tags share the generic block's
        /// running offset, so removing any of them would leave a numeric hole rather than free
        /// values, unless every later offset were shifted, which would change the values of every
        /// later tag in this block.
        /// </summary>
        public const int FILE_SEND						        = (CAS_GENERIC_TAG_BASE + 34);
        public const int SEND_DEST						        = (CAS_GENERIC_TAG_BASE + 35);
        public const int READ_DEST						        = (CAS_GENERIC_TAG_BASE + 36);
        /// <summary>
        /// RESPONSE_TIMEOUT is 293 and NO_ACKNOWLEDGMENT is 294. SESSION_TIMEOUT (298),
        /// LOGON_KEEP_ALIVE_TIMEOUT (317) and NOTIFICATION_TIMEOUT in the misc block (1287) are all
        /// distinct numbers.
        /// </summary>
        public const int RESPONSE_TIMEOUT					    = (CAS_GENERIC_TAG_BASE + 37);
        public const int NO_ACKNOWLEDGMENT					    = (CAS_GENERIC_TAG_BASE + 38);
        /// <summary>
        /// LOGOFF is 295, which pairs by name with LOGOFF_RESULT at 270 earlier in the block.
        /// PROTOCOL at 296 is also distinct from PROTOCOL_NUM in the port block at 1025.
        /// </summary>
        public const int LOGOFF							        = (CAS_GENERIC_TAG_BASE + 39);
        public const int PROTOCOL						        = (CAS_GENERIC_TAG_BASE + 40);
        public const int DIRECTION						        = (CAS_GENERIC_TAG_BASE + 41);
        /// <summary>
        /// SESSION_TIMEOUT is 298, placed between DIRECTION (297) and NOTIFY_MESSAGE_ID (299).
        /// </summary>
        public const int SESSION_TIMEOUT					    = (CAS_GENERIC_TAG_BASE + 42);
        public const int NOTIFY_MESSAGE_ID				    	= (CAS_GENERIC_TAG_BASE + 43);
        public const int DEBUG_RESP						        = (CAS_GENERIC_TAG_BASE + 44);
        /// <summary>
        /// SET_VERSION_RESULT is 301, the reply to SET_VERSION at 257. The two values are 44 apart,
        /// unlike the adjacent pairs around them.
        /// </summary>
        public const int SET_VERSION_RESULT				    	= (CAS_GENERIC_TAG_BASE + 45);
        /// <summary>
        /// GET_SESSION_STATUS_INFO and SESSION_STATUS_INFO are 302 and 303. Here the request
        /// carries a GET_ prefix and the reply an _INFO suffix in place of _RESULT, and both naming
        /// forms appear throughout the class.
        /// </summary>
        public const int GET_SESSION_STATUS_INFO			    = (CAS_GENERIC_TAG_BASE + 46);
        public const int SESSION_STATUS_INFO				    = (CAS_GENERIC_TAG_BASE + 47);
        /// <summary>
        /// VERSION is 304 and is a separate tag from VERSION_INFO at 258, so code that compares
        /// against one does not match the other.
        /// </summary>
        public const int VERSION						        = (CAS_GENERIC_TAG_BASE + 48);

        /// <summary>
        /// DONT_DELETE_TAG_LIST is 305, immediately after the VERSION tag and before the logon
        /// group and server tags that start at 306.
        /// </summary>
        public const int DONT_DELETE_TAG_LIST				    = (CAS_GENERIC_TAG_BASE + 49);
        public const int LOGON_GROUP_ID						    = (CAS_GENERIC_TAG_BASE + 50);
        public const int SERVER_NAME						    = (CAS_GENERIC_TAG_BASE + 51);
        /// <summary>
        /// QUERY_DOMAINS_FUNCTION is 308 and QUERY_DOMAINS_RESULT is 309. From here on the generic
        /// block mostly uses explicit _FUNCTION and _RESULT suffixes on adjacent values.
        /// </summary>
        public const int QUERY_DOMAINS_FUNCTION				    = (CAS_GENERIC_TAG_BASE + 52);
        public const int QUERY_DOMAINS_RESULT					= (CAS_GENERIC_TAG_BASE + 53);
        public const int LOCAL_NETWORK						    = (CAS_GENERIC_TAG_BASE + 54);
        public const int PRIMARY_SERVER_ADDRESS				    = (CAS_GENERIC_TAG_BASE + 55);

        /// <summary>
        /// ABORT_EVENT is 312, followed by the CYCLE_NOW request and reply at 313 and 314.
        /// </summary>
        public const int ABORT_EVENT						    = (CAS_GENERIC_TAG_BASE + 56);
        public const int CYCLE_NOW_FUNCTION					    = (CAS_GENERIC_TAG_BASE + 57);
        public const int CYCLE_NOW_RESULT					    = (CAS_GENERIC_TAG_BASE + 58);

        /// <summary>
        /// GET_CAPS and CAPS are 315 and 316, a request and reply pair named without any suffix.
        /// </summary>
        public const int GET_CAPS							    = (CAS_GENERIC_TAG_BASE + 59);
        public const int CAPS								    = (CAS_GENERIC_TAG_BASE + 60);

        /// <summary>
        /// LOGON_KEEP_ALIVE_TIMEOUT is 317, a single tag between the caps pair and the pause pair.
        /// </summary>
        public const int LOGON_KEEP_ALIVE_TIMEOUT			    = (CAS_GENERIC_TAG_BASE + 61);

        /// <summary>
        /// PAUSE_FUNCTION and PAUSE_RESULT are 318 and 319.
        /// </summary>
        public const int PAUSE_FUNCTION                         = (CAS_GENERIC_TAG_BASE + 62);
        public const int PAUSE_RESULT                           = (CAS_GENERIC_TAG_BASE + 63);

        /// <summary>
        /// NET_CATALOG_ID is 320.
        /// </summary>
        public const int NET_CATALOG_ID                         = (CAS_GENERIC_TAG_BASE + 64);

        /// <summary>
        /// STREAM_CALLBACK_DATA is 321 and STREAM_CALLBACK is 322, with the data tag first. In the
        /// misc block, PROGRESS_CALLBACK (1295) comes before PROGRESS_DATA (1296), so the order
        /// within such pairs differs between blocks.
        /// </summary>
        public const int STREAM_CALLBACK_DATA					= (CAS_GENERIC_TAG_BASE + 65);
        public const int STREAM_CALLBACK						= (CAS_GENERIC_TAG_BASE + 66);

        /// <summary>
        /// HTTP_SERVER_URL is 323 and HTTP_STRICT_SECURITY_CHECK is 324.
        /// </summary>
        public const int HTTP_SERVER_URL						= (CAS_GENERIC_TAG_BASE + 67);
        public const int HTTP_STRICT_SECURITY_CHECK             = (CAS_GENERIC_TAG_BASE + 68);

        /// <summary>
        /// The file version group is three tags, 325, 326 and 327: a request, its reply, and a
        /// separate FILE_VERSION value tag after the reply.
        /// </summary>
        public const int GET_FILE_VERSION_FUNCTION              = (CAS_GENERIC_TAG_BASE + 69);
        public const int FILE_VERSION_RESULT                    = (CAS_GENERIC_TAG_BASE + 70);
        public const int FILE_VERSION                           = (CAS_GENERIC_TAG_BASE + 71);

        /// <summary>
        /// COPY_FUNCTION and COPY_RESULT are 328 and 329, the highest values in the generic block.
        /// COPY_MESSAGE in the CasDrive block (558) is a different tag.
        /// </summary>
        public const int COPY_FUNCTION                          = (CAS_GENERIC_TAG_BASE + 72);
        public const int COPY_RESULT                            = (CAS_GENERIC_TAG_BASE + 73);


        // CasDrive methods and tags
        private const int CAS_GENERIC_CASDRIVE_TAG_BASE			= (CAS_GENERIC_TAG_BASE + 256);
        /// <summary>
        /// The CasDrive block base is 256 + 256 = 512, so SEND_MESSAGE is 512 and its reply is 513.
        /// For almost every request and reply pair in this block, the request sits at an even
        /// offset and the reply at the next odd offset. The three tags at offsets 51 to 53 fall
        /// outside that pattern. The block ends at DELETE_COVER_TEMPLATE_RESULT, 512 + 119 = 631,
        /// below the next base of 768.
        /// </summary>
        public const int SEND_MESSAGE							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 0);
        public const int SEND_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 1);
        /// <summary>
        /// GET_PORTS_INFO and PORTS_INFO are 514 and 515, followed by the counts pair at 516 and
        /// 517 and the delete pair at 518 and 519.
        /// </summary>
        public const int GET_PORTS_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 2);
        public const int PORTS_INFO								= (CAS_GENERIC_CASDRIVE_TAG_BASE + 3);
        public const int GET_COUNTS_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 4);
        public const int COUNTS_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 5);
        public const int DELETE_MESSAGE							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 6);
        public const int DELETE_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 7);
        /// <summary>
        /// GET_Q_ENTRIES_INFO is 520 and Q_ENTRIES_INFO is 521. The per-entry fields these tags
        /// relate to by name are numbered separately in the queue block starting at 768.
        /// </summary>
        public const int GET_Q_ENTRIES_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 8);
        public const int Q_ENTRIES_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 9); 
        public const int MODIFY_MESSAGE							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 10);
        public const int MODIFY_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 11);
        /// <summary>
        /// RECEIVE_MESSAGE and its reply are 524 and 525, directly after the modify-message pair at
        /// 522 and 523.
        /// </summary>
        public const int RECEIVE_MESSAGE						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 12);
        public const int RECEIVE_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 13);
        public const int GET_CONFIG_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 14);
        public const int CONFIG_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 15);
        public const int GET_STATUS_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 16);
        public const int STATUS_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 17);
        
        /// <summary>
        /// The port control pairs run from CONFIG_PORT_FUNCTION at 530 through DIAG_PORT_RESULT at
        /// 537, with configure, abort, reset and diagnose each taking a request and reply in that
        /// order.
        /// </summary>
        public const int CONFIG_PORT_FUNCTION					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 18);
        public const int CONFIG_PORT_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 19);
        public const int ABORT_MESSAGE_FUNCTION					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 20);
        public const int ABORT_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 21);
        public const int RESET_PORT_FUNCTION					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 22);
        public const int RESET_PORT_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 23);
        public const int DIAG_PORT_FUNCTION						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 24);
        public const int DIAG_PORT_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 25);

        /// <summary>
        /// GET_FILE_FUNCTION and GET_FILE_RESULT are 538 and 539.
        /// </summary>
        public const int GET_FILE_FUNCTION                      = (CAS_GENERIC_CASDRIVE_TAG_BASE + 26);
        public const int GET_FILE_RESULT                        = (CAS_GENERIC_CASDRIVE_TAG_BASE + 27);

        /// <summary>
        /// The user management pairs start with VALIDATE_USER at 540 and continue through
        /// MODIFY_USER_RESULT at 547. Each operation occupies a request value and the reply value
        /// right after it.
        /// </summary>
        public const int VALIDATE_USER							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 28);
        public const int VALIDATE_USER_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 29);
        public const int ADD_USER								= (CAS_GENERIC_CASDRIVE_TAG_BASE + 30);
        public const int ADD_USER_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 31);
        public const int DELETE_USER							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 32);
        public const int DELETE_USER_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 33);
        public const int MODIFY_USER							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 34);
        public const int MODIFY_USER_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 35);
        /// <summary>
        /// The group and membership pairs run from ADD_GROUP at 548 through DELETE_MEMBER_RESULT at
        /// 557, continuing the same even-request, odd-reply layout.
        /// </summary>
        public const int ADD_GROUP								= (CAS_GENERIC_CASDRIVE_TAG_BASE + 36);
        public const int ADD_GROUP_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 37);
        public const int DELETE_GROUP							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 38);
        public const int DELETE_GROUP_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 39);
        public const int MODIFY_GROUP							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 40);
        public const int MODIFY_GROUP_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 41);
        public const int ADD_MEMBER								= (CAS_GENERIC_CASDRIVE_TAG_BASE + 42);
        public const int ADD_MEMBER_RESULT						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 43);
        public const int DELETE_MEMBER							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 44);
        public const int DELETE_MEMBER_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 45);

        /// <summary>
        /// COPY_MESSAGE and MOVE_MESSAGE take 558 through 561, ending at offset 49.
        /// </summary>
        public const int COPY_MESSAGE							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 46);
        public const int COPY_MESSAGE_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 47);
        public const int MOVE_MESSAGE							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 48);
        public const int MOVE_MESSAGE_RESULT                    = (CAS_GENERIC_CASDRIVE_TAG_BASE + 49);

        /// <summary>
        /// GET_MSG_HANDLES_INFO is 512 + 51 = 563. No constant in this class uses offset 50 (562),
        /// so this group starts one value later and its request falls on an odd offset.
        /// MSG_HANDLES_INFO and MSG_HANDLES follow at 564 and 565.
        /// </summary>
        public const int GET_MSG_HANDLES_INFO					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 51);
        public const int MSG_HANDLES_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 52);
        public const int MSG_HANDLES							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 53);

        /// <summary>
        /// GET_USERS_INFO and USERS_INFO are 566 and 567, returning to the even-request layout.
        /// GET_FULL_USERS_INFO and FULL_USERS_INFO at 600 and 601 are separate tags.
        /// </summary>
        public const int GET_USERS_INFO                         = (CAS_GENERIC_CASDRIVE_TAG_BASE + 54);
        public const int USERS_INFO                             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 55);

        /// <summary>
        /// The set and clear notification pairs are 568 to 571, and the reset pair at 180 continues
        /// the run with 572 and 573.
        /// </summary>
        public const int SET_NOTIFICATION                       = (CAS_GENERIC_CASDRIVE_TAG_BASE + 56);
        public const int SET_NOTIFICATION_RESULT                = (CAS_GENERIC_CASDRIVE_TAG_BASE + 57);
        public const int CLEAR_NOTIFICATION                     = (CAS_GENERIC_CASDRIVE_TAG_BASE + 58);
        public const int CLEAR_NOTIFICATION_RESULT              = (CAS_GENERIC_CASDRIVE_TAG_BASE + 59);

        public const int RESET_NOTIFICATION                     = (CAS_GENERIC_CASDRIVE_TAG_BASE + 60);
        public const int RESET_NOTIFICATION_RESULT              = (CAS_GENERIC_CASDRIVE_TAG_BASE + 61);

        /// <summary>
        /// GET_GROUPS_INFO and GROUPS_INFO are 574 and 575, distinct from the phonebook group tags
        /// that start at 3376.
        /// </summary>
        public const int GET_GROUPS_INFO                        = (CAS_GENERIC_CASDRIVE_TAG_BASE + 62);
        public const int GROUPS_INFO                            = (CAS_GENERIC_CASDRIVE_TAG_BASE + 63);

        /// <summary>
        /// PRECONVERT_FILE and its reply are 576 and 577. The preconvert option tags (matrix size,
        /// best fit, rectangle, palette) are in the misc block at 1288 to 1291.
        /// </summary>
        public const int PRECONVERT_FILE                        = (CAS_GENERIC_CASDRIVE_TAG_BASE + 64);
        public const int PRECONVERT_FILE_RESULT                 = (CAS_GENERIC_CASDRIVE_TAG_BASE + 65);

        /// <summary>
        /// SET_OPTIONS and SET_OPTIONS_RESULT are 578 and 579.
        /// </summary>
        public const int SET_OPTIONS                            = (CAS_GENERIC_CASDRIVE_TAG_BASE + 66);
        public const int SET_OPTIONS_RESULT                     = (CAS_GENERIC_CASDRIVE_TAG_BASE + 67);

        /// <summary>
        /// The state display tags are three request and reply pairs in order, start (580, 581),
        /// display (582, 583) and end (584, 585), taking six consecutive values.
        /// </summary>
        public const int STATE_DISPLAY_START					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 68);
        public const int STATE_DISPLAY_START_RESULT				= (CAS_GENERIC_CASDRIVE_TAG_BASE + 69);
        public const int STATE_DISPLAY							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 70);
        public const int STATE_DISPLAY_RESULT					= (CAS_GENERIC_CASDRIVE_TAG_BASE + 71);
        public const int STATE_DISPLAY_END						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 72);
        public const int STATE_DISPLAY_END_RESULT				= (CAS_GENERIC_CASDRIVE_TAG_BASE + 73);

        /// <summary>
        /// GET_GROUP_MEMBERS and GROUP_MEMBERS are 586 and 587.
        /// </summary>
        public const int GET_GROUP_MEMBERS                      = (CAS_GENERIC_CASDRIVE_TAG_BASE + 74);
        public const int GROUP_MEMBERS                          = (CAS_GENERIC_CASDRIVE_TAG_BASE + 75);

        /// <summary>
        /// GET_Q_CHANGES_INFO and Q_CHANGES_INFO are 588 and 589. The per-queue change counters
        /// they relate to by name are in the queue block at 769 to 783.
        /// </summary>
        public const int GET_Q_CHANGES_INFO						= (CAS_GENERIC_CASDRIVE_TAG_BASE + 76);
        public const int Q_CHANGES_INFO							= (CAS_GENERIC_CASDRIVE_TAG_BASE + 77); 

        /// <summary>
        /// The autoprint settings pair is 590 and 591 and the modify pair at 208 is 592 and 593.
        /// The individual autoprint field tags are in the misc block from 1313 to 1323.
        /// </summary>
        public const int GET_AUTOPRINT_SETTINGS                 = (CAS_GENERIC_CASDRIVE_TAG_BASE + 78);
        public const int AUTOPRINT_SETTINGS                     = (CAS_GENERIC_CASDRIVE_TAG_BASE + 79);

        public const int MODIFY_AUTOPRINT_FUNCTION              = (CAS_GENERIC_CASDRIVE_TAG_BASE + 80);
        public const int MODIFY_AUTOPRINT_RESULT                = (CAS_GENERIC_CASDRIVE_TAG_BASE + 81);

        /// <summary>
        /// GET_PRINTERS_INFO and PRINTERS_INFO are 594 and 595. PRINTERS_DATA in the misc block
        /// (1324) is a separate value.
        /// </summary>
        public const int GET_PRINTERS_INFO                      = (CAS_GENERIC_CASDRIVE_TAG_BASE + 82);
        public const int PRINTERS_INFO                          = (CAS_GENERIC_CASDRIVE_TAG_BASE + 83);

        /// <summary>
        /// MODIFY_GLOBAL_STATE_FUNCTION and its reply are 596 and 597. GLOBAL_STATE_NUM and
        /// GLOBAL_STATE are in the misc block at 1311 and 1312.
        /// </summary>
        public const int MODIFY_GLOBAL_STATE_FUNCTION           = (CAS_GENERIC_CASDRIVE_TAG_BASE + 84);
        public const int MODIFY_GLOBAL_STATE_RESULT             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 85);

        /// <summary>
        /// CHANGE_USER_PASSWORD_FUNCTION and its reply are 598 and 599.
        /// </summary>
        public const int CHANGE_USER_PASSWORD_FUNCTION          = (CAS_GENERIC_CASDRIVE_TAG_BASE + 86);
        public const int CHANGE_USER_PASSWORD_RESULT            = (CAS_GENERIC_CASDRIVE_TAG_BASE + 87);

        public const int GET_FULL_USERS_INFO                    = (CAS_GENERIC_CASDRIVE_TAG_BASE + 88);
        public const int FULL_USERS_INFO                        = (CAS_GENERIC_CASDRIVE_TAG_BASE + 89);
 
        /// <summary>
        /// UPDATE_GROUP_FUNCTION and UPDATE_GROUP_RESULT are 602 and 603, followed by the build fax
        /// image pair at 604 and 605.
        /// </summary>
        public const int UPDATE_GROUP_FUNCTION                  = (CAS_GENERIC_CASDRIVE_TAG_BASE + 90);
        public const int UPDATE_GROUP_RESULT                    = (CAS_GENERIC_CASDRIVE_TAG_BASE + 91);

        public const int BUILD_FAX_IMAGE_FUNCTION               = (CAS_GENERIC_CASDRIVE_TAG_BASE + 92);
        public const int BUILD_FAX_IMAGE_RESULT                 = (CAS_GENERIC_CASDRIVE_TAG_BASE + 93);


        /// <summary>
        /// MODIFY_CURRENT_USER and its reply are 606 and 607, separate from MODIFY_USER at 546.
        /// </summary>
        public const int MODIFY_CURRENT_USER                   = (CAS_GENERIC_CASDRIVE_TAG_BASE + 94);
        public const int MODIFY_CURRENT_USER_RESULT            = (CAS_GENERIC_CASDRIVE_TAG_BASE + 95);

        
        /// <summary>
        /// The user alias pairs run from ADD_USER_ALIAS_FUNCTION at 608 through
        /// UPDATE_USER_ALIASES_RESULT at 617: add, delete, modify, get and update, each as a
        /// request followed by its reply.
        /// </summary>
        public const int ADD_USER_ALIAS_FUNCTION                = (CAS_GENERIC_CASDRIVE_TAG_BASE + 96);
        public const int ADD_USER_ALIAS_RESULT                  = (CAS_GENERIC_CASDRIVE_TAG_BASE + 97);


        public const int DELETE_USER_ALIAS_FUNCTION             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 98);
        public const int DELETE_USER_ALIAS_RESULT               = (CAS_GENERIC_CASDRIVE_TAG_BASE + 99);


        public const int MODIFY_USER_ALIAS_FUNCTION             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 100);
        public const int MODIFY_USER_ALIAS_RESULT               = (CAS_GENERIC_CASDRIVE_TAG_BASE + 101);

        public const int GET_USER_ALIASES_INFO                  = (CAS_GENERIC_CASDRIVE_TAG_BASE + 102);
        public const int USER_ALIASES_INFO                      = (CAS_GENERIC_CASDRIVE_TAG_BASE + 103);


        public const int UPDATE_USER_ALIASES_FUNCTION           = (CAS_GENERIC_CASDRIVE_TAG_BASE + 104);
        public const int UPDATE_USER_ALIASES_RESULT             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 105);


        /// <summary>
        /// UPDATE_COVER_TEMPLATE_FUNCTION is 618 and GET_COVER_TEMPLATE_INFO is 620. The delete
        /// pair for cover templates comes at the end of the block (630, 631), not beside these.
        /// </summary>
        public const int UPDATE_COVER_TEMPLATE_FUNCTION         = (CAS_GENERIC_CASDRIVE_TAG_BASE + 106);
        public const int UPDATE_COVER_TEMPLATE_RESULT           = (CAS_GENERIC_CASDRIVE_TAG_BASE + 107);

        public const int GET_COVER_TEMPLATE_INFO                = (CAS_GENERIC_CASDRIVE_TAG_BASE + 108);
        public const int COVER_TEMPLATE_INFO                    = (CAS_GENERIC_CASDRIVE_TAG_BASE + 109);

        /// <summary>
        /// The ready-receive pairs are not contiguous. GET is 622 and 623, then
        /// GET_FOLDERS_FUNCTION takes 624 and 625, and SET and CLEAR follow at 626 to 629.
        /// </summary>
        public const int GET_READY_RECEIVE_FUNCTION             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 110);
        public const int GET_READY_RECEIVE_RESULT               = (CAS_GENERIC_CASDRIVE_TAG_BASE + 111);

        public const int GET_FOLDERS_FUNCTION                   = (CAS_GENERIC_CASDRIVE_TAG_BASE + 112);
        public const int GET_FOLDERS_RESULT                     = (CAS_GENERIC_CASDRIVE_TAG_BASE + 113);

        
        public const int SET_READY_RECEIVE_FUNCTION             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 114);
        public const int SET_READY_RECEIVE_RESULT               = (CAS_GENERIC_CASDRIVE_TAG_BASE + 115);
        
        public const int CLEAR_READY_RECEIVE_FUNCTION           = (CAS_GENERIC_CASDRIVE_TAG_BASE + 116);
        public const int CLEAR_READY_RECEIVE_RESULT             = (CAS_GENERIC_CASDRIVE_TAG_BASE + 117);

        /// <summary>
        /// DELETE_COVER_TEMPLATE_FUNCTION and its reply are 630 and 631, the highest values in the
        /// CasDrive block, leaving 632 to 767 unused.
        /// </summary>
        public const int DELETE_COVER_TEMPLATE_FUNCTION         = (CAS_GENERIC_CASDRIVE_TAG_BASE + 118);
        public const int DELETE_COVER_TEMPLATE_RESULT           = (CAS_GENERIC_CASDRIVE_TAG_BASE + 119);


        /// <summary>
        /// This base is 512 + 256 = 768. Changing any earlier base shifts this value and every base
        /// after it, because each base is defined from the previous one.
        /// </summary>
        private const int CAS_CASDRIVE_Q_TAG_BASE				= (CAS_GENERIC_CASDRIVE_TAG_BASE + 256);

        /// <summary>
        /// The eight queue counter pairs occupy 768 to 783. Each queue's count is at an even value
        /// and its change count at the next odd value, in the order submitted, converting, pending,
        /// ringing, sending, sent, receiving and received.
        /// </summary>
        public const int SUBMITTED_Q_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 0);
        public const int SUBMITTED_Q_CHANGE_COUNT				= (CAS_CASDRIVE_Q_TAG_BASE + 1);
        public const int CONVERTING_Q_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 2);
        public const int CONVERTING_Q_CHANGE_COUNT				= (CAS_CASDRIVE_Q_TAG_BASE + 3);
        public const int PENDING_Q_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 4);
        public const int PENDING_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 5);
        public const int RINGING_Q_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 6);
        public const int RINGING_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 7);
        public const int SENDING_Q_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 8);
        public const int SENDING_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 9);
        public const int SENT_Q_COUNT							= (CAS_CASDRIVE_Q_TAG_BASE + 10);
        public const int SENT_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 11);
        public const int RCVING_Q_COUNT							= (CAS_CASDRIVE_Q_TAG_BASE + 12);
        public const int RCVING_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 13);
        public const int RCVD_Q_COUNT							= (CAS_CASDRIVE_Q_TAG_BASE + 14);
        public const int RCVD_Q_CHANGE_COUNT					= (CAS_CASDRIVE_Q_TAG_BASE + 15);
        /// <summary>
        /// NUMBER_OF_Q_ENTRIES is 784 and MESSAGE_HANDLE is 785. SPECIFIED_MESSAGE_HANDLE,
        /// PREV_MESSAGE_HANDLE, GROUP_MESSAGE_HANDLE, ORIGINAL_MESSAGE_HANDLE and
        /// ARCHIVE_MESSAGE_HANDLE in the misc block are all separate values.
        /// </summary>
        public const int NUMBER_OF_Q_ENTRIES					= (CAS_CASDRIVE_Q_TAG_BASE + 16);
        public const int MESSAGE_HANDLE							= (CAS_CASDRIVE_Q_TAG_BASE + 17);
        public const int CUSTOM_HANDLE							= (CAS_CASDRIVE_Q_TAG_BASE + 18);
        public const int RECEIVER_NAME							= (CAS_CASDRIVE_Q_TAG_BASE + 19);
        public const int CUSTOM_DATA							= (CAS_CASDRIVE_Q_TAG_BASE + 20);
        public const int MESSAGE_TYPE							= (CAS_CASDRIVE_Q_TAG_BASE + 21);
        public const int TRANSFER_TYPE							= (CAS_CASDRIVE_Q_TAG_BASE + 22);
        /// <summary>
        /// RESERVED_1 and MESSAGE_OPTIONS both evaluate to 768 + 23 = 791. Since the two names have
        /// one value, a switch statement cannot use both as case labels, because C# rejects
        /// duplicate case values. Code that turns 791 back into a name also has two candidates.
        /// </summary>
        public const int RESERVED_1								= (CAS_CASDRIVE_Q_TAG_BASE + 23);
        public const int MESSAGE_OPTIONS						= (CAS_CASDRIVE_Q_TAG_BASE + 23);
        /// <summary>
        /// MESSAGE_HOLD is 792, so the offset count resumes at 24 right after the shared value 791.
        /// </summary>
        public const int MESSAGE_HOLD							= (CAS_CASDRIVE_Q_TAG_BASE + 24);
        public const int SCHEDULE								= (CAS_CASDRIVE_Q_TAG_BASE + 25);
        public const int PRIORITY								= (CAS_CASDRIVE_Q_TAG_BASE + 26);
        /// <summary>
        /// PORT_TO_USE is 795 and PORT_USED is 796, while RETRIES at 797 and ATTACHMENT_COUNT at
        /// 798 follow them.
        /// </summary>
        public const int PORT_TO_USE							= (CAS_CASDRIVE_Q_TAG_BASE + 27);
        public const int PORT_USED								= (CAS_CASDRIVE_Q_TAG_BASE + 28);
        public const int RETRIES								= (CAS_CASDRIVE_Q_TAG_BASE + 29);
        public const int ATTACHMENT_COUNT						= (CAS_CASDRIVE_Q_TAG_BASE + 30);
        /// <summary>
        /// The sender fields are 799 to 801 and the receiver address fields are 802 to 804.
        /// RECEIVER_NAME, at 787, sits earlier in the block.
        /// </summary>
        public const int SENDER_NAME							= (CAS_CASDRIVE_Q_TAG_BASE + 31);
        public const int SENDER_CSID							= (CAS_CASDRIVE_Q_TAG_BASE + 32);
        public const int SENDER_INFO							= (CAS_CASDRIVE_Q_TAG_BASE + 33);
        public const int RECEIVER_ADDRESS						= (CAS_CASDRIVE_Q_TAG_BASE + 34);
        public const int RECEIVER_CSID							= (CAS_CASDRIVE_Q_TAG_BASE + 35);
        public const int RECEIVER_INFO							= (CAS_CASDRIVE_Q_TAG_BASE + 36);
        public const int IGNORE_PREFIX							= (CAS_CASDRIVE_Q_TAG_BASE + 37);
        /// <summary>
        /// CONTENT_PART and CONTENT_TYPE are 806 and 807. The other CONTENT_ tags are spread across
        /// the block: CONTENT_DATA at 812 and the original, delivery type, group index and master
        /// tags at 849 to 852.
        /// </summary>
        public const int CONTENT_PART							= (CAS_CASDRIVE_Q_TAG_BASE + 38);
        public const int CONTENT_TYPE							= (CAS_CASDRIVE_Q_TAG_BASE + 39);
        public const int ORIGINAL_FILETIME						= (CAS_CASDRIVE_Q_TAG_BASE + 40);
        public const int ORIGINAL_FILENAME						= (CAS_CASDRIVE_Q_TAG_BASE + 41);
        public const int CURRENT_FILESPEC						= (CAS_CASDRIVE_Q_TAG_BASE + 42);
        public const int INTERNAL_COPY							= (CAS_CASDRIVE_Q_TAG_BASE + 43);
        public const int CONTENT_DATA							= (CAS_CASDRIVE_Q_TAG_BASE + 44);
        public const int PAGE_STYLE								= (CAS_CASDRIVE_Q_TAG_BASE + 45);
        public const int CUSTOM_PAGE_LENGTH                     = (CAS_CASDRIVE_Q_TAG_BASE + 46);
        public const int COPY_ATTACHMENT                        = (CAS_CASDRIVE_Q_TAG_BASE + 47);
        /// <summary>
        /// The connection and progress figures are 816 to 821: bps, seconds, current page, percent
        /// done, pages transferred and page count.
        /// </summary>
        public const int CONNECTION_BPS                         = (CAS_CASDRIVE_Q_TAG_BASE + 48);
        public const int CONNECTION_SECONDS                     = (CAS_CASDRIVE_Q_TAG_BASE + 49);
        public const int CURRENT_PAGE                           = (CAS_CASDRIVE_Q_TAG_BASE + 50);
        public const int PERCENT_DONE                           = (CAS_CASDRIVE_Q_TAG_BASE + 51);
        public const int PAGES_TRANSFERRED                      = (CAS_CASDRIVE_Q_TAG_BASE + 52);
        public const int PAGE_COUNT                             = (CAS_CASDRIVE_Q_TAG_BASE + 53);
        /// <summary>
        /// NUMBER_OF_ERRORS is 822 and TOTAL_FAX_PAGES is 823. PAGES_IN_FILE, a separate page
        /// figure, is 827.
        /// </summary>
        public const int NUMBER_OF_ERRORS							= (CAS_CASDRIVE_Q_TAG_BASE + 54);
        public const int TOTAL_FAX_PAGES							= (CAS_CASDRIVE_Q_TAG_BASE + 55);
        public const int MESSAGE_STATUS							    = (CAS_CASDRIVE_Q_TAG_BASE + 56);
        /// <summary>
        /// MESSAGE_COMPLETION_CODE is 825, but its string form MESSAGE_COMPLETION_CODE_STRING is
        /// 831, with ICANFAX_COMPLETION_CODE at 830 between them.
        /// </summary>
        public const int MESSAGE_COMPLETION_CODE					= (CAS_CASDRIVE_Q_TAG_BASE + 57);
        public const int EXTENDED_ERROR							    = (CAS_CASDRIVE_Q_TAG_BASE + 58);
        public const int PAGES_IN_FILE							    = (CAS_CASDRIVE_Q_TAG_BASE + 59);
        public const int START_TIME							        = (CAS_CASDRIVE_Q_TAG_BASE + 60);
        public const int SUBMIT_TIME							    = (CAS_CASDRIVE_Q_TAG_BASE + 61);
        public const int ICANFAX_COMPLETION_CODE					= (CAS_CASDRIVE_Q_TAG_BASE + 62);
        public const int MESSAGE_COMPLETION_CODE_STRING				= (CAS_CASDRIVE_Q_TAG_BASE + 63);
        public const int SUBJECT									= (CAS_CASDRIVE_Q_TAG_BASE + 64);
        public const int ORIGINAL_MESSAGE_TYPE						= (CAS_CASDRIVE_Q_TAG_BASE + 65);
        public const int DIAL_PREFIX_USED							= (CAS_CASDRIVE_Q_TAG_BASE + 66);
        public const int IMAGE_TRANSFER_METHOD						= (CAS_CASDRIVE_Q_TAG_BASE + 67);
        /// <summary>
        /// The per-message option tags run from ALLOW_UNCONFIRMED_SEND at 836 to SUPPRESS_PREVIEW
        /// at 843.
        /// </summary>
        public const int ALLOW_UNCONFIRMED_SEND						= (CAS_CASDRIVE_Q_TAG_BASE + 68);
        public const int FAX_COARSE_RESOLUTION						= (CAS_CASDRIVE_Q_TAG_BASE + 69);
        public const int ALLOW_DIALING_SAME_NUMBER					= (CAS_CASDRIVE_Q_TAG_BASE + 70);
        public const int SUPPRESS_PAGE_HEADERS						= (CAS_CASDRIVE_Q_TAG_BASE + 71);
        public const int ECM_ON						                = (CAS_CASDRIVE_Q_TAG_BASE + 72);
        /// <summary>
        /// DELETE_ON_COMPLETION is 841 and DELETE_MEMBERS_ON_COMPLETION is 842. DELETE_ON_SUCCESS,
        /// further down, is 868 and is a different tag.
        /// </summary>
        public const int DELETE_ON_COMPLETION						= (CAS_CASDRIVE_Q_TAG_BASE + 73);
        public const int DELETE_MEMBERS_ON_COMPLETION				= (CAS_CASDRIVE_Q_TAG_BASE + 74);
        public const int SUPPRESS_PREVIEW						    = (CAS_CASDRIVE_Q_TAG_BASE + 75);
        public const int FORWARDED_MESSAGE						    = (CAS_CASDRIVE_Q_TAG_BASE + 76);
        public const int RECEIVED_SUBADDRESS						= (CAS_CASDRIVE_Q_TAG_BASE + 77);
        /// <summary>
        /// RECEIVER_COMPANY is 846, apart from the other receiver contact tags that start at 859.
        /// </summary>
        public const int RECEIVER_COMPANY                           = (CAS_CASDRIVE_Q_TAG_BASE + 78);
        public const int SKIP_THIS_DESTINATION                      = (CAS_CASDRIVE_Q_TAG_BASE + 79);
        public const int LANDSCAPE                                  = (CAS_CASDRIVE_Q_TAG_BASE + 80);
        public const int CONTENT_ORIGINAL                           = (CAS_CASDRIVE_Q_TAG_BASE + 81);
        public const int CONTENT_DELIVERY_TYPE                      = (CAS_CASDRIVE_Q_TAG_BASE + 82);
        public const int CONTENT_GROUP_INDEX                        = (CAS_CASDRIVE_Q_TAG_BASE + 83);
        public const int CONTENT_MASTER                             = (CAS_CASDRIVE_Q_TAG_BASE + 84);
        public const int DELIVERY_TYPE                              = (CAS_CASDRIVE_Q_TAG_BASE + 85);
        public const int EXPAND_USER_GROUPS                         = (CAS_CASDRIVE_Q_TAG_BASE + 86);
        public const int GENERATED_RECIPIENT                        = (CAS_CASDRIVE_Q_TAG_BASE + 87);
        public const int CONTENT_SIZE                               = (CAS_CASDRIVE_Q_TAG_BASE + 88);
        public const int TEXT_SIZE                                  = (CAS_CASDRIVE_Q_TAG_BASE + 89);
        public const int OVERLAY_FILESPEC                           = (CAS_CASDRIVE_Q_TAG_BASE + 90);

        /// <summary>
        /// The receiver voice and address lines are 859 to 862 and the sender company, voice and
        /// address lines are 863 to 867, so each side's contact fields are contiguous.
        /// </summary>
        public const int RECEIVER_VOICE                             = (CAS_CASDRIVE_Q_TAG_BASE + 91);
        public const int RECEIVER_ADDRESS1                          = (CAS_CASDRIVE_Q_TAG_BASE + 92);
        public const int RECEIVER_ADDRESS2                          = (CAS_CASDRIVE_Q_TAG_BASE + 93);
        public const int RECEIVER_ADDRESS3                          = (CAS_CASDRIVE_Q_TAG_BASE + 94);

        public const int SENDER_COMPANY                             = (CAS_CASDRIVE_Q_TAG_BASE + 95);
        public const int SENDER_VOICE                               = (CAS_CASDRIVE_Q_TAG_BASE + 96);
        public const int SENDER_ADDRESS1                            = (CAS_CASDRIVE_Q_TAG_BASE + 97);
        public const int SENDER_ADDRESS2                            = (CAS_CASDRIVE_Q_TAG_BASE + 98);
        public const int SENDER_ADDRESS3                            = (CAS_CASDRIVE_Q_TAG_BASE + 99);

        public const int DELETE_ON_SUCCESS							= (CAS_CASDRIVE_Q_TAG_BASE + 100);
        public const int DELETE_ATTACHMENT							= (CAS_CASDRIVE_Q_TAG_BASE + 101);

        /// <summary>
        /// ORIGINAL_SUBMIT_TIME is 870 and is separate from SUBMIT_TIME at 829.
        /// </summary>
        public const int ORIGINAL_SUBMIT_TIME						= (CAS_CASDRIVE_Q_TAG_BASE + 102);

        public const int TEMPLATE_CURRENT_FILESPEC					= (CAS_CASDRIVE_Q_TAG_BASE + 103);

        /// <summary>
        /// PORTABLE_DOCUMENT is 872 and START_PAGE is 873, with SENDER_ANI at 874.
        /// </summary>
        public const int PORTABLE_DOCUMENT                          = (CAS_CASDRIVE_Q_TAG_BASE + 104);
        public const int START_PAGE								    = (CAS_CASDRIVE_Q_TAG_BASE + 105);	

        public const int SENDER_ANI								    = (CAS_CASDRIVE_Q_TAG_BASE + 106);
        
        /// <summary>
        /// The line statistics are 875 to 879: DIAL_SECONDS, then the two frame error counts,
        /// RTP_COUNT and RTN_COUNT.
        /// </summary>
        public const int DIAL_SECONDS                               = (CAS_CASDRIVE_Q_TAG_BASE + 107);
        public const int V21_FRAME_ERROR_COUNT                      = (CAS_CASDRIVE_Q_TAG_BASE + 108);
        public const int ECM_FRAME_ERROR_COUNT                      = (CAS_CASDRIVE_Q_TAG_BASE + 109);
        public const int RTP_COUNT								    = (CAS_CASDRIVE_Q_TAG_BASE + 110);
        public const int RTN_COUNT								    = (CAS_CASDRIVE_Q_TAG_BASE + 111);

        /// <summary>
        /// DIS, NSF1 and NSF2 are 880, 881 and 882.
        /// </summary>
        public const int DIS                                        = (CAS_CASDRIVE_Q_TAG_BASE + 112);
        public const int NSF1                                       = (CAS_CASDRIVE_Q_TAG_BASE + 113);
        public const int NSF2                                       = (CAS_CASDRIVE_Q_TAG_BASE + 114);

        public const int SIP_CALL_ID                                = (CAS_CASDRIVE_Q_TAG_BASE + 115);

        /// <summary>
        /// SEND_ERROR_TYPE is 884, the highest value in the queue block and still below the port
        /// base of 1024.
        /// </summary>
        public const int SEND_ERROR_TYPE                            = (CAS_CASDRIVE_Q_TAG_BASE + 116);

        /// <summary>
        /// The port base is 768 + 256 = 1024.
        /// </summary>
        private const int CAS_CASDRIVE_PORT_TAG_BASE			    = (CAS_CASDRIVE_Q_TAG_BASE + 256);

        /// <summary>
        /// NUMBER_OF_PORTS is 1024 and the port fields run to PORT_INFO_CHANGE_COUNT at 1039.
        /// PROTOCOL_NUM (1025) is a different tag from PROTOCOL in the generic block (296).
        /// </summary>
        public const int NUMBER_OF_PORTS						    = (CAS_CASDRIVE_PORT_TAG_BASE + 0);
        public const int PROTOCOL_NUM							    = (CAS_CASDRIVE_PORT_TAG_BASE + 1);
        public const int PROTOCOL_STATE							    = (CAS_CASDRIVE_PORT_TAG_BASE + 2);
        public const int PORT_NAME							        = (CAS_CASDRIVE_PORT_TAG_BASE + 3);
        public const int DIAL_PROGRESS_MODE						    = (CAS_CASDRIVE_PORT_TAG_BASE + 4);
        public const int SPEAKER_MODE							    = (CAS_CASDRIVE_PORT_TAG_BASE + 5);
        public const int SPEAKER_VOLUME							    = (CAS_CASDRIVE_PORT_TAG_BASE + 6);
        public const int DIAL_MODE							        = (CAS_CASDRIVE_PORT_TAG_BASE + 7);
        public const int RINGS_BEFORE_ANSWER						= (CAS_CASDRIVE_PORT_TAG_BASE + 8);
        public const int HOW_CONFIGURED							    = (CAS_CASDRIVE_PORT_TAG_BASE + 9);
        public const int LOCAL_CSID_ON_RECEIVE						= (CAS_CASDRIVE_PORT_TAG_BASE + 10);
        public const int HARDWARE_TYPE							    = (CAS_CASDRIVE_PORT_TAG_BASE + 11);
        public const int PORT_STATUS							    = (CAS_CASDRIVE_PORT_TAG_BASE + 12);
        public const int PORT_IO_ADDRESS						    = (CAS_CASDRIVE_PORT_TAG_BASE + 13);
        public const int PORT_CAPABILITIES						    = (CAS_CASDRIVE_PORT_TAG_BASE + 14);
        /// <summary>
        /// PORT_INFO_CHANGE_COUNT is 1039. Other change counters sit in their own blocks, such as
        /// the queue change counts at 769 to 783 and USERS_CHANGE_COUNT at 1806.
        /// </summary>
        public const int PORT_INFO_CHANGE_COUNT					    = (CAS_CASDRIVE_PORT_TAG_BASE + 15);

        /// <summary>
        /// The misc base is 1024 + 256 = 1280. The users base that follows adds 512 to this one,
        /// not 256, so this block has room for offsets up to 511.
        /// </summary>
        private const int CAS_CASDRIVE_MISC_TAG_BASE			    = (CAS_CASDRIVE_PORT_TAG_BASE + 256);

        /// <summary>
        /// SPECIFIED_MESSAGE_HANDLE is 1280, Q_ID is 1281 and PREV_MESSAGE_HANDLE is 1282.
        /// </summary>
        public const int SPECIFIED_MESSAGE_HANDLE				    = (CAS_CASDRIVE_MISC_TAG_BASE + 0);
        public const int Q_ID								        = (CAS_CASDRIVE_MISC_TAG_BASE + 1);
        public const int PREV_MESSAGE_HANDLE					    = (CAS_CASDRIVE_MISC_TAG_BASE + 2);
        /// <summary>
        /// RESPONSE_INCLUDE_ONLY and RESPONSE_EXCLUDE are 1283 and 1284. RESPONSE_EXTENDED, a
        /// related name, is 1338, not beside them.
        /// </summary>
        public const int RESPONSE_INCLUDE_ONLY					    = (CAS_CASDRIVE_MISC_TAG_BASE + 3);
        public const int RESPONSE_EXCLUDE						    = (CAS_CASDRIVE_MISC_TAG_BASE + 4);
        public const int NUMBER_OF_INFO_ITEMS					    = (CAS_CASDRIVE_MISC_TAG_BASE + 5);
        public const int DESTINATION_FILESPEC					    = (CAS_CASDRIVE_MISC_TAG_BASE + 6);
        public const int NOTIFICATION_TIMEOUT					    = (CAS_CASDRIVE_MISC_TAG_BASE + 7);
        /// <summary>
        /// The four PRECONVERT_ option tags are 1288 to 1291, while the PRECONVERT_FILE request and
        /// reply are in the CasDrive block at 576 and 577.
        /// </summary>
        public const int PRECONVERT_MATRIX_SIZE					    = (CAS_CASDRIVE_MISC_TAG_BASE + 8);
        public const int PRECONVERT_BEST_FIT					    = (CAS_CASDRIVE_MISC_TAG_BASE + 9);
        public const int PRECONVERT_RECTANGLE					    = (CAS_CASDRIVE_MISC_TAG_BASE + 10);
        public const int PRECONVERT_PALETTE						    = (CAS_CASDRIVE_MISC_TAG_BASE + 11);
        /// <summary>
        /// PROGRESS is 1292, FIRST_PAGE_ONLY 1293, PROGRESS_INTERVAL 1294, PROGRESS_CALLBACK 1295
        /// and PROGRESS_DATA 1296.
        /// </summary>
        public const int PROGRESS						            = (CAS_CASDRIVE_MISC_TAG_BASE + 12);
        public const int FIRST_PAGE_ONLY						    = (CAS_CASDRIVE_MISC_TAG_BASE + 13);
        public const int PROGRESS_INTERVAL						    = (CAS_CASDRIVE_MISC_TAG_BASE + 14);
        public const int PROGRESS_CALLBACK						    = (CAS_CASDRIVE_MISC_TAG_BASE + 15);
        public const int PROGRESS_DATA							    = (CAS_CASDRIVE_MISC_TAG_BASE + 16);
        /// <summary>
        /// The three CAS_INSTANCE tags are 1297, 1298 and 1299, followed by the instance counts at
        /// 1302 to 1305.
        /// </summary>
        public const int CAS_INSTANCE							    = (CAS_CASDRIVE_MISC_TAG_BASE + 17);
        public const int CAS_INSTANCE_NAME						    = (CAS_CASDRIVE_MISC_TAG_BASE + 18);
        public const int CAS_INSTANCE_DESCRIPTION				    = (CAS_CASDRIVE_MISC_TAG_BASE + 19);
        /// <summary>
        /// INPUT_TAGLIST and OUTPUT_TAGLIST are 1300 and 1301. TAGLIST in the browser block (5122)
        /// and DONT_DELETE_TAG_LIST (305) are separate values.
        /// </summary>
        public const int INPUT_TAGLIST							    = (CAS_CASDRIVE_MISC_TAG_BASE + 20);
        public const int OUTPUT_TAGLIST							    = (CAS_CASDRIVE_MISC_TAG_BASE + 21);
        public const int INSTANCE_COUNT_TOTAL					    = (CAS_CASDRIVE_MISC_TAG_BASE + 22);
        public const int INSTANCE_COUNT_LOGGED_ON				    = (CAS_CASDRIVE_MISC_TAG_BASE + 23);
        public const int INSTANCE_COUNT_CONNECTED				    = (CAS_CASDRIVE_MISC_TAG_BASE + 24);
        public const int INSTANCE_COUNT_IN_ERROR				    = (CAS_CASDRIVE_MISC_TAG_BASE + 25);
        /// <summary>
        /// CHANGE_VERSION is 1306 and ENTRY_CHANGE is 1307.
        /// </summary>
        public const int CHANGE_VERSION							    = (CAS_CASDRIVE_MISC_TAG_BASE + 26);
        public const int ENTRY_CHANGE							    = (CAS_CASDRIVE_MISC_TAG_BASE + 27);
        /// <summary>
        /// START_UP_TIME and CURRENT_TIME are 1308 and 1309, and FREE_DISK_SPACE is 1310.
        /// TOTAL_DISK_SPACE is added much later at 1354.
        /// </summary>
        public const int START_UP_TIME							    = (CAS_CASDRIVE_MISC_TAG_BASE + 28);
        public const int CURRENT_TIME							    = (CAS_CASDRIVE_MISC_TAG_BASE + 29);
        public const int FREE_DISK_SPACE						    = (CAS_CASDRIVE_MISC_TAG_BASE + 30);
        public const int GLOBAL_STATE_NUM						    = (CAS_CASDRIVE_MISC_TAG_BASE + 31);
        public const int GLOBAL_STATE							    = (CAS_CASDRIVE_MISC_TAG_BASE + 32);
        /// <summary>
        /// The autoprint name fields take 1313 to 1319 in the order printer, driver, port, tray,
        /// paper, height and width.
        /// </summary>
        public const int AUTOPRINT_PRINTER_NAME                     = (CAS_CASDRIVE_MISC_TAG_BASE + 33); 
        public const int AUTOPRINT_DRIVER_NAME                      = (CAS_CASDRIVE_MISC_TAG_BASE + 34);
        public const int AUTOPRINT_PORT_NAME                        = (CAS_CASDRIVE_MISC_TAG_BASE + 35); 
        public const int AUTOPRINT_TRAY_NAME                        = (CAS_CASDRIVE_MISC_TAG_BASE + 36);
        public const int AUTOPRINT_PAPER_NAME                       = (CAS_CASDRIVE_MISC_TAG_BASE + 37); 
        public const int AUTOPRINT_HEIGHT_NAME                      = (CAS_CASDRIVE_MISC_TAG_BASE + 38);
        public const int AUTOPRINT_WIDTH_NAME                       = (CAS_CASDRIVE_MISC_TAG_BASE + 39); 
        /// <summary>
        /// The inbound and outbound autoprint settings and reports are 1320 to 1323. The GET and
        /// MODIFY autoprint requests are in the CasDrive block at 590 to 593.
        /// </summary>
        public const int INBOUND_AUTOPRINT_SETTINGS                 = (CAS_CASDRIVE_MISC_TAG_BASE + 40); 
        public const int OUTBOUND_AUTOPRINT_SETTINGS                = (CAS_CASDRIVE_MISC_TAG_BASE + 41);
        public const int INBOUND_AUTOPRINT_REPORTS                  = (CAS_CASDRIVE_MISC_TAG_BASE + 42); 
        public const int OUTBOUND_AUTOPRINT_REPORTS                 = (CAS_CASDRIVE_MISC_TAG_BASE + 43);
        public const int PRINTERS_DATA                              = (CAS_CASDRIVE_MISC_TAG_BASE + 44); 
        /// <summary>
        /// COMMENT, LOCATION, PRINT_STATUS and OS_SPECIFIC_ERROR are 1325 to 1328, directly after
        /// PRINTERS_DATA at 1324.
        /// </summary>
        public const int COMMENT                                    = (CAS_CASDRIVE_MISC_TAG_BASE + 45);
        public const int LOCATION                                   = (CAS_CASDRIVE_MISC_TAG_BASE + 46); 
        public const int PRINT_STATUS                               = (CAS_CASDRIVE_MISC_TAG_BASE + 47);
        public const int OS_SPECIFIC_ERROR                          = (CAS_CASDRIVE_MISC_TAG_BASE + 48); 

        /// <summary>
        /// The registry requests are 1329 (get) and 1330 (set), followed by their parameter tags at
        /// 1331 to 1335. The matching replies come after those, at 1336 and 1337, so request and
        /// reply are six apart in this group.
        /// </summary>
        public const int GET_REGISTRY_VALUE_FUNCTION                = (CAS_CASDRIVE_MISC_TAG_BASE + 49); 
        public const int SET_REGISTRY_VALUE_FUNCTION                = (CAS_CASDRIVE_MISC_TAG_BASE + 50);
        public const int KEY_NAME                                   = (CAS_CASDRIVE_MISC_TAG_BASE + 51); 
        public const int VALUE_NAME                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 52);
        public const int VALUE_TYPE                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 53); 
        public const int VALUE_DATA                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 54);
        public const int PRIMARY_KEY_NAME                           = (CAS_CASDRIVE_MISC_TAG_BASE + 55); 
        public const int GET_REGISTRY_VALUE_RESULT                  = (CAS_CASDRIVE_MISC_TAG_BASE + 56); 
        public const int SET_REGISTRY_VALUE_RESULT                  = (CAS_CASDRIVE_MISC_TAG_BASE + 57); 
        public const int RESPONSE_EXTENDED                          = (CAS_CASDRIVE_MISC_TAG_BASE + 58); 
        /// <summary>
        /// The group-related fields run from GROUP_INFO at 1339 to ATTACHMENT_SUBCOUNT at 1348.
        /// CUSTOM_SECTION is 1340 and GROUP_INDEX 1341.
        /// </summary>
        public const int GROUP_INFO                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 59); 
        public const int CUSTOM_SECTION                             = (CAS_CASDRIVE_MISC_TAG_BASE + 60); 
        public const int GROUP_INDEX                                = (CAS_CASDRIVE_MISC_TAG_BASE + 61); 
        public const int GROUP_MESSAGE_HANDLE                       = (CAS_CASDRIVE_MISC_TAG_BASE + 62);
        public const int FIRST_ATTACHMENT_INDEX                     = (CAS_CASDRIVE_MISC_TAG_BASE + 63);
        public const int TOTAL_MEMBER_COUNT                         = (CAS_CASDRIVE_MISC_TAG_BASE + 64);
        public const int COMPLETED_MEMBER_COUNT                     = (CAS_CASDRIVE_MISC_TAG_BASE + 65);
        public const int GENERATED_MEMBER_COUNT                     = (CAS_CASDRIVE_MISC_TAG_BASE + 66);
        public const int DESTINATION_TYPE                           = (CAS_CASDRIVE_MISC_TAG_BASE + 67);
        public const int ATTACHMENT_SUBCOUNT                        = (CAS_CASDRIVE_MISC_TAG_BASE + 68);
        /// <summary>
        /// The template and page-line tags are 1349 to 1353. TEMPLATE_CURRENT_FILESPEC in the queue
        /// block (871) is a separate value.
        /// </summary>
        public const int TEMPLATE_NAME                              = (CAS_CASDRIVE_MISC_TAG_BASE + 69);
        public const int PAGE_LINE_COUNT                            = (CAS_CASDRIVE_MISC_TAG_BASE + 70); 
        public const int LINES_TO_CUT_OFF                           = (CAS_CASDRIVE_MISC_TAG_BASE + 71);
        public const int IGNORE_DEFAULT_TEMPLATE_MODE               = (CAS_CASDRIVE_MISC_TAG_BASE + 72);
        public const int TEMPLATE_OFF                               = (CAS_CASDRIVE_MISC_TAG_BASE + 73);
        public const int TOTAL_DISK_SPACE                           = (CAS_CASDRIVE_MISC_TAG_BASE + 74);
        /// <summary>
        /// CYCLE_ACCOUNT_NAME through ARCHIVE_MESSAGE_HANDLE take 1355 to 1360.
        /// </summary>
        public const int CYCLE_ACCOUNT_NAME                         = (CAS_CASDRIVE_MISC_TAG_BASE + 75);
        public const int INTERNAL_KEEP                              = (CAS_CASDRIVE_MISC_TAG_BASE + 76);
        public const int AUTOPRINT_MODE                             = (CAS_CASDRIVE_MISC_TAG_BASE + 77);
        public const int ROUTED_BY                                  = (CAS_CASDRIVE_MISC_TAG_BASE + 78);
        public const int ORIGINAL_MESSAGE_HANDLE                    = (CAS_CASDRIVE_MISC_TAG_BASE + 79);
        public const int ARCHIVE_MESSAGE_HANDLE                     = (CAS_CASDRIVE_MISC_TAG_BASE + 80);

        /// <summary>
        /// The sort tags are 1361 to 1368. Here the five parameter tags come first and
        /// SORT_SECTIONS_FUNCTION and SORT_SECTIONS_RESULT follow at 1366 and 1367, with
        /// SORT_SECTION_INDEXES last at 1368.
        /// </summary>
        public const int SORT_RETURN_MODE                           = (CAS_CASDRIVE_MISC_TAG_BASE + 81);
        public const int SORT_SECTION_ID                            = (CAS_CASDRIVE_MISC_TAG_BASE + 82);
        public const int SORT_TAG_ID                                = (CAS_CASDRIVE_MISC_TAG_BASE + 83);
        public const int SORT_TYPE                                  = (CAS_CASDRIVE_MISC_TAG_BASE + 84);
        public const int SORT_FLAGS                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 85);
        public const int SORT_SECTIONS_FUNCTION                     = (CAS_CASDRIVE_MISC_TAG_BASE + 86);
        public const int SORT_SECTIONS_RESULT                       = (CAS_CASDRIVE_MISC_TAG_BASE + 87);
        public const int SORT_SECTION_INDEXES                       = (CAS_CASDRIVE_MISC_TAG_BASE + 88);

        /// <summary>
        /// LICENSE_INFO is 1369.
        /// </summary>
        public const int LICENSE_INFO                               = (CAS_CASDRIVE_MISC_TAG_BASE + 89);

        /// <summary>
        /// DLL_NAME, PROC_NAME and STDOUT are 1370, 1371 and 1372.
        /// </summary>
        public const int DLL_NAME                                   = (CAS_CASDRIVE_MISC_TAG_BASE + 90);
        public const int PROC_NAME                                  = (CAS_CASDRIVE_MISC_TAG_BASE + 91);
        public const int STDOUT                                     = (CAS_CASDRIVE_MISC_TAG_BASE + 92);

        /// <summary>
        /// USE_DEFAULT_PAPER and PAGE_LINES are 1373 and 1374. PAGE_LINE_COUNT at 1350 is a
        /// different tag.
        /// </summary>
        public const int USE_DEFAULT_PAPER                          = (CAS_CASDRIVE_MISC_TAG_BASE + 93);
        public const int PAGE_LINES                                 = (CAS_CASDRIVE_MISC_TAG_BASE + 94);

        /// <summary>
        /// EXTERNAL_SPOOLING is 1375.
        /// </summary>
        public const int EXTERNAL_SPOOLING                          = (CAS_CASDRIVE_MISC_TAG_BASE + 95);

        /// <summary>
        /// The script tags run from SCRIPT_FILESPEC at 1376 to SCRIPT_COOKIE at 1380, the highest
        /// value in the misc block. That leaves 1381 to 1791 unused before the users base.
        /// </summary>
        public const int SCRIPT_FILESPEC                            = (CAS_CASDRIVE_MISC_TAG_BASE + 96);
        public const int SCRIPT_LANGUAGE                            = (CAS_CASDRIVE_MISC_TAG_BASE + 97);
        public const int SCRIPT_ENTRY_POINT                         = (CAS_CASDRIVE_MISC_TAG_BASE + 98);

        public const int SCRIPT_ASYNC                               = (CAS_CASDRIVE_MISC_TAG_BASE + 99);

        public const int SCRIPT_COOKIE                              = (CAS_CASDRIVE_MISC_TAG_BASE + 100);

        /// <summary>
        /// The users base is 1280 + 512 = 1792.
        /// </summary>
        private const int CAS_CASDRIVE_USERS_TAG_BASE				= (CAS_CASDRIVE_MISC_TAG_BASE + 512);

        /// <summary>
        /// REGISTERED_NAME is 1792 and the user fields continue through USER_REV_LEVEL at 1798.
        /// </summary>
        public const int REGISTERED_NAME                            = (CAS_CASDRIVE_USERS_TAG_BASE + 0);
        public const int REGISTERED_PASSWORD                        = (CAS_CASDRIVE_USERS_TAG_BASE + 1);
        public const int USER_NAME                                  = (CAS_CASDRIVE_USERS_TAG_BASE + 2);
        public const int USER_PASSWORD                              = (CAS_CASDRIVE_USERS_TAG_BASE + 3);
        public const int USER_DESCRIPTION                           = (CAS_CASDRIVE_USERS_TAG_BASE + 4);
        public const int USER_PRIVILEGES                            = (CAS_CASDRIVE_USERS_TAG_BASE + 5);
        public const int USER_REV_LEVEL                             = (CAS_CASDRIVE_USERS_TAG_BASE + 6);

        /// <summary>
        /// The four USER_ routing tags are 1799 to 1802, followed by USER_TO_MODIFY at 1803 and
        /// GROUP_NAME at 1804.
        /// </summary>
        public const int USER_LINE_ROUTING                          = (CAS_CASDRIVE_USERS_TAG_BASE + 7);
        public const int USER_DTMF_ROUTING                          = (CAS_CASDRIVE_USERS_TAG_BASE + 8);
        public const int USER_CSID_ROUTING                          = (CAS_CASDRIVE_USERS_TAG_BASE + 9);
        public const int USER_T30_ROUTING                           = (CAS_CASDRIVE_USERS_TAG_BASE + 10);

        public const int USER_TO_MODIFY							    = (CAS_CASDRIVE_USERS_TAG_BASE + 11);

        public const int GROUP_NAME                                 = (CAS_CASDRIVE_USERS_TAG_BASE + 12);

        /// <summary>
        /// The user and group counters are 1805 to 1809, with UG_UNIQUE_ID at 1807 and
        /// UG_AUTOFORWARD at 1808 between them. PB_UNIQUE_ID (3346) and VALIDATION_UNIQUE_ID (3606)
        /// are separate tags.
        /// </summary>
        public const int NUMBER_OF_USERS						    = (CAS_CASDRIVE_USERS_TAG_BASE + 13);
        public const int USERS_CHANGE_COUNT						    = (CAS_CASDRIVE_USERS_TAG_BASE + 14);
        public const int UG_UNIQUE_ID							    = (CAS_CASDRIVE_USERS_TAG_BASE + 15);
        public const int UG_AUTOFORWARD							    = (CAS_CASDRIVE_USERS_TAG_BASE + 16);
        public const int NUMBER_OF_GROUPS						    = (CAS_CASDRIVE_USERS_TAG_BASE + 17);

        /// <summary>
        /// GET_USER_LIST_COUNTS and USER_LIST_COUNTS are 1810 and 1811, then GROUP_PRIVILEGES at
        /// 1812 and GROUPS_CHANGE_COUNT at 1813.
        /// </summary>
        public const int GET_USER_LIST_COUNTS                       = (CAS_CASDRIVE_USERS_TAG_BASE + 18);
        public const int USER_LIST_COUNTS                           = (CAS_CASDRIVE_USERS_TAG_BASE + 19);

        public const int GROUP_PRIVILEGES                           = (CAS_CASDRIVE_USERS_TAG_BASE + 20);

        public const int GROUPS_CHANGE_COUNT                        = (CAS_CASDRIVE_USERS_TAG_BASE + 21);

        /// <summary>
        /// The user detail fields are 1814 to 1819. USER_EMAIL_ADDRESS is 1818, which is not the
        /// same as USER_SMTP_EMAIL_ADDRESS at 1850.
        /// </summary>
        public const int USER_FULLNAME                              = (CAS_CASDRIVE_USERS_TAG_BASE + 22);
        public const int ORIGINAL_USER_NAME                         = (CAS_CASDRIVE_USERS_TAG_BASE + 23);
        public const int USER_BILLING_CODE                          = (CAS_CASDRIVE_USERS_TAG_BASE + 24);
        public const int CUSTOM_BILLING_CODE                        = (CAS_CASDRIVE_USERS_TAG_BASE + 25);
        public const int USER_EMAIL_ADDRESS                         = (CAS_CASDRIVE_USERS_TAG_BASE + 26);
        public const int USER_MESSAGE_PREVIEW                       = (CAS_CASDRIVE_USERS_TAG_BASE + 27);

        /// <summary>
        /// USER_ALIAS_NAME is 1820, the single alias tag. The numbered alias tags USER_ALIAS1_NAME
        /// to USER_ALIAS3_NAME are 1838 to 1840.
        /// </summary>
        public const int USER_ALIAS_NAME					        = (CAS_CASDRIVE_USERS_TAG_BASE + 28);

        // This is used for modifying user information when new user alias information is available (AddUserAliasFunction)
        public const int USER_ALIAS_TO_MODIFY                       = (CAS_CASDRIVE_USERS_TAG_BASE + 29);

        /// <summary>
        /// GROUP_IS_ROUND_ROBIN is 1822 and RR_ALL_TO_USER 1823. The mapped lines request and reply
        /// follow at 1824 and 1825.
        /// </summary>
        public const int GROUP_IS_ROUND_ROBIN                       = (CAS_CASDRIVE_USERS_TAG_BASE + 30);

        public const int RR_ALL_TO_USER                             = (CAS_CASDRIVE_USERS_TAG_BASE + 31);
        public const int GET_MAPPED_LINES_FUNCTION                  = (CAS_CASDRIVE_USERS_TAG_BASE + 32);
        public const int MAPPED_LINES_RESULT                        = (CAS_CASDRIVE_USERS_TAG_BASE + 33);

        /// <summary>
        /// AUTO_ADD_USER_FUNCTION and its reply are 1826 and 1827, with GROUP_AUTO_ADD_PASSWORD at
        /// 1828. GROUP_AUTO_ADD_AT_LOGON, added later, is 1834.
        /// </summary>
        public const int AUTO_ADD_USER_FUNCTION                     = (CAS_CASDRIVE_USERS_TAG_BASE + 34);
        public const int AUTO_ADD_USER_RESULT                       = (CAS_CASDRIVE_USERS_TAG_BASE + 35);
        public const int GROUP_AUTO_ADD_PASSWORD                    = (CAS_CASDRIVE_USERS_TAG_BASE + 36);

        /// <summary>
        /// USER_EXTERNAL_ID and USER_EXTERNAL_NAME are 1829 and 1830, followed by the user
        /// autoforward pair at 1831 and 1832.
        /// </summary>
        public const int USER_EXTERNAL_ID                           = (CAS_CASDRIVE_USERS_TAG_BASE + 37);
        public const int USER_EXTERNAL_NAME                         = (CAS_CASDRIVE_USERS_TAG_BASE + 38);

        public const int UG_USER_AUTOFORWARD                        = (CAS_CASDRIVE_USERS_TAG_BASE + 39);
        public const int UG_USER_AUTOFORWARD_ON                     = (CAS_CASDRIVE_USERS_TAG_BASE + 40);

        /// <summary>
        /// USER_SHORT_NAME is 1833, GROUP_AUTO_ADD_AT_LOGON 1834 and UG_REQUIRE_CHANGE_PASSWORD
        /// 1835.
        /// </summary>
        public const int USER_SHORT_NAME                            = (CAS_CASDRIVE_USERS_TAG_BASE + 41);

        public const int GROUP_AUTO_ADD_AT_LOGON                    = (CAS_CASDRIVE_USERS_TAG_BASE + 42);

        public const int UG_REQUIRE_CHANGE_PASSWORD		            = (CAS_CASDRIVE_USERS_TAG_BASE + 43);

        /// <summary>
        /// DATA_SOURCE and RECORD_SOURCE are 1836 and 1837.
        /// </summary>
        public const int DATA_SOURCE                                = (CAS_CASDRIVE_USERS_TAG_BASE + 44);
        public const int RECORD_SOURCE                              = (CAS_CASDRIVE_USERS_TAG_BASE + 45);

        public const int USER_ALIAS1_NAME                           = (CAS_CASDRIVE_USERS_TAG_BASE + 46);
        public const int USER_ALIAS2_NAME                           = (CAS_CASDRIVE_USERS_TAG_BASE + 47);
        public const int USER_ALIAS3_NAME                           = (CAS_CASDRIVE_USERS_TAG_BASE + 48);

        /// <summary>
        /// USER_TYPE and GROUP_TYPE are 1841 and 1842.
        /// </summary>
        public const int USER_TYPE                                  = (CAS_CASDRIVE_USERS_TAG_BASE + 49);
        public const int GROUP_TYPE                                 = (CAS_CASDRIVE_USERS_TAG_BASE + 50);

        /// <summary>
        /// USER_SMTP_EMAIL_ADDRESS is 1792 + 58 = 1850. No constant in this class uses offsets 51
        /// to 57 (1843 to 1849), so this tag is not adjacent to GROUP_TYPE.
        /// </summary>
        public const int USER_SMTP_EMAIL_ADDRESS                    = (CAS_CASDRIVE_USERS_TAG_BASE + 58);

        /// <summary>
        /// The extra info pairs are 1851 and 1852 for set, then 1853 and 1854 for get.
        /// </summary>
        public const int SET_EXTRA_UL_INFO_FUNCTION                 = (CAS_CASDRIVE_USERS_TAG_BASE + 59);
        public const int SET_EXTRA_UL_INFO_RESULT                   = (CAS_CASDRIVE_USERS_TAG_BASE + 60);

        public const int GET_EXTRA_UL_INFO_FUNCTION                 = (CAS_CASDRIVE_USERS_TAG_BASE + 61);
        public const int GET_EXTRA_UL_INFO_RESULT                   = (CAS_CASDRIVE_USERS_TAG_BASE + 62);

        /// <summary>
        /// UL_SYNCH_MODE is 1855, and VERIFY_MEMBER_OF and MEMBER_OF are 1856 and 1857. 1857 is the
        /// highest value in the users block, far below the routing base at 2816.
        /// </summary>
        public const int UL_SYNCH_MODE                              = (CAS_CASDRIVE_USERS_TAG_BASE + 63);

        public const int VERIFY_MEMBER_OF                           = (CAS_CASDRIVE_USERS_TAG_BASE + 64);
        public const int MEMBER_OF                                  = (CAS_CASDRIVE_USERS_TAG_BASE + 65);

        /// <summary>
        /// The routing base is 1792 + 1024 = 2816, the widest step in the chain.
        /// </summary>
        private const int CAS_ROUTING_SERVER_TAG_BASE			    = (CAS_CASDRIVE_USERS_TAG_BASE + 1024);

        // Routing Server methods and results
        public const int ROUTING_FUNC							    = (CAS_ROUTING_SERVER_TAG_BASE + 1);
        /// <summary>
        /// ROUTING_RESP is 2818. ROUTING_FUNC is 2817, so this block starts at offset 1 and no
        /// constant uses the base value 2816 itself.
        /// </summary>
        public const int ROUTING_RESP							    = (CAS_ROUTING_SERVER_TAG_BASE + 2);

        // Routing Server tags
        public const int COST_PER_MINUTE						    = (CAS_ROUTING_SERVER_TAG_BASE + 3);
        /// <summary>
        /// COST_PER_MINUTE is 2819, SERVER_LOAD 2820, RANK 2821 and SOURCE 2822.
        /// </summary>
        public const int SERVER_LOAD							    = (CAS_ROUTING_SERVER_TAG_BASE + 4);
        public const int RANK								        = (CAS_ROUTING_SERVER_TAG_BASE + 5);
        public const int SOURCE								        = (CAS_ROUTING_SERVER_TAG_BASE + 6);
        /// <summary>
        /// The set and get routing pairs are 2823 to 2826, each a request followed by its reply.
        /// </summary>
        public const int SET_ROUTING_FUNC						    = (CAS_ROUTING_SERVER_TAG_BASE + 7);
        public const int SET_ROUTING_RESP						    = (CAS_ROUTING_SERVER_TAG_BASE + 8);
        public const int GET_ROUTING_FUNC						    = (CAS_ROUTING_SERVER_TAG_BASE + 9);
        public const int GET_ROUTING_RESP						    = (CAS_ROUTING_SERVER_TAG_BASE + 10);
        /// <summary>
        /// ROUTING_FILE is 2827 and SOURCE_NUM is 2828, the last routing tag. SOURCE (2822) and
        /// SOURCE_NUM are separate values.
        /// </summary>
        public const int ROUTING_FILE						        = (CAS_ROUTING_SERVER_TAG_BASE + 11);
        public const int SOURCE_NUM						            = (CAS_ROUTING_SERVER_TAG_BASE + 12);

        //Email Gateway Tags
        private const int CAS_EMAIL_TAG_BASE					    = (CAS_ROUTING_SERVER_TAG_BASE + 256);
 
        /// <summary>
        /// The email base is 2816 + 256 = 3072, so EMAIL_SENDER_ADDRESS is 3072 and the original
        /// sender and receiver addresses are 3073 and 3074.
        /// </summary>
        public const int EMAIL_SENDER_ADDRESS					    = (CAS_EMAIL_TAG_BASE + 0);
        public const int EMAIL_SENDER_ORIG_ADDRESS				    = (CAS_EMAIL_TAG_BASE + 1);
        public const int EMAIL_RECEIVER_ORIG_ADDRESS			    = (CAS_EMAIL_TAG_BASE + 2);
        /// <summary>
        /// EMAIL_TO, EMAIL_CC and EMAIL_BCC are 3075, 3076 and 3077.
        /// </summary>
        public const int EMAIL_TO							        = (CAS_EMAIL_TAG_BASE + 3);
        public const int EMAIL_CC							        = (CAS_EMAIL_TAG_BASE + 4);
        public const int EMAIL_BCC							        = (CAS_EMAIL_TAG_BASE + 5);
        public const int EMAIL_SENT							        = (CAS_EMAIL_TAG_BASE + 6);
        /// <summary>
        /// EMAIL_RECEIPT_NOTIFICATION and EMAIL_DELIVERY_NOTIFICATION are 3079 and 3080. The
        /// EMAIL_GW_ receipt and delivery tags at 3084 and 3085 are different values.
        /// </summary>
        public const int EMAIL_RECEIPT_NOTIFICATION				    = (CAS_EMAIL_TAG_BASE + 7);
        public const int EMAIL_DELIVERY_NOTIFICATION			    = (CAS_EMAIL_TAG_BASE + 8);
        public const int EMAIL_HISTORY						        = (CAS_EMAIL_TAG_BASE + 9);
        public const int EMAIL_CUSTOM_DATA						    = (CAS_EMAIL_TAG_BASE + 10);
        /// <summary>
        /// COVER is 3083. It has no EMAIL_ prefix but falls inside the email block.
        /// </summary>
        public const int COVER						                = (CAS_EMAIL_TAG_BASE + 11);
        
        /// <summary>
        /// The EMAIL_GW_ tags take 3084 to 3093.
        /// </summary>
        public const int EMAIL_GW_RECEIPT_NTF				        = (CAS_EMAIL_TAG_BASE + 12);
        public const int EMAIL_GW_DELIVERY_NTF				        = (CAS_EMAIL_TAG_BASE + 13);
        public const int EMAIL_GW_PRIORITY					        = (CAS_EMAIL_TAG_BASE + 14);
        public const int EMAIL_GW_RICH_TEXT					        = (CAS_EMAIL_TAG_BASE + 15);
        public const int EMAIL_GW_PROJECT					        = (CAS_EMAIL_TAG_BASE + 16);
        public const int EMAIL_GW_REFERENCE					        = (CAS_EMAIL_TAG_BASE + 17);
        public const int EMAIL_GW_FORWARD					        = (CAS_EMAIL_TAG_BASE + 18);
        public const int EMAIL_GW_HEADER_SIZE				        = (CAS_EMAIL_TAG_BASE + 19);
        public const int EMAIL_GW_SUBJECT_ENCODING			        = (CAS_EMAIL_TAG_BASE + 20);
        public const int EMAIL_GW_MESSAGE_ENCODING			        = (CAS_EMAIL_TAG_BASE + 21);

        // Email Source based notification Tags
        public const int EMAIL_NOTIFICATION_TEXT			        = (CAS_EMAIL_TAG_BASE + 22);
        /// <summary>
        /// EMAIL_NO_NTF_MESSAGE is 3095, after EMAIL_NOTIFICATION_TEXT at 3094.
        /// NOTIFICATION_GROUP_INDEX at 3097 is separate from CONTENT_GROUP_INDEX (851) and
        /// GROUP_INDEX (1341).
        /// </summary>
        public const int EMAIL_NO_NTF_MESSAGE				        = (CAS_EMAIL_TAG_BASE + 23);
        public const int EMAIL_CORRELATOR					        = (CAS_EMAIL_TAG_BASE + 24);
        public const int NOTIFICATION_GROUP_INDEX			        = (CAS_EMAIL_TAG_BASE + 25);
        public const int EMAIL_NOTIFICATION_STATE			        = (CAS_EMAIL_TAG_BASE + 26);
        /// <summary>
        /// The notification status number, time and handle are 3099, 3100 and 3101, ending the
        /// email block.
        /// </summary>
        public const int EMAIL_NOTIFICATION_STATUS_NUM		        = (CAS_EMAIL_TAG_BASE + 27);
        public const int EMAIL_NOTIFICATION_TIME			        = (CAS_EMAIL_TAG_BASE + 28);
        public const int EMAIL_NOTIFICATION_HANDLE			        = (CAS_EMAIL_TAG_BASE + 29);

        // CAS Phonebook Tags
        private const int CAS_PB_TAG_BASE						    = (CAS_EMAIL_TAG_BASE + 256);

        /// <summary>
        /// The phonebook base is 3072 + 256 = 3328, so PB_ALIAS is 3328 and the name and address
        /// fields follow from 3329.
        /// </summary>
        public const int PB_ALIAS                                   = (CAS_PB_TAG_BASE + 0);
        public const int PB_FIRST_NAME					            = (CAS_PB_TAG_BASE + 1);
        public const int PB_LAST_NAME					            = (CAS_PB_TAG_BASE + 2);
        public const int PB_MIDDLE_NAME					            = (CAS_PB_TAG_BASE + 3);
        public const int PB_TITLE							        = (CAS_PB_TAG_BASE + 4);
        public const int PB_HOME_STREET					            = (CAS_PB_TAG_BASE + 5);
        public const int PB_HOME_CITY					            = (CAS_PB_TAG_BASE + 6);
        public const int PB_HOME_STATE					            = (CAS_PB_TAG_BASE + 7);
        public const int PB_HOME_ZIP					            = (CAS_PB_TAG_BASE + 8);
        public const int PB_HOME_PHONE					            = (CAS_PB_TAG_BASE + 9);
        /// <summary>
        /// PB_FAX_NUMBER is 3338, between the home fields ending at 3337 and the business fields
        /// starting at 3339.
        /// </summary>
        public const int PB_FAX_NUMBER					            = (CAS_PB_TAG_BASE + 10);
        public const int PB_BUSINESS_PHONE				            = (CAS_PB_TAG_BASE + 11);
        public const int PB_COMPANY_NAME				            = (CAS_PB_TAG_BASE + 12);
        public const int PB_BUSINESS_STREET				            = (CAS_PB_TAG_BASE + 13);
        public const int PB_BUSINESS_CITY				            = (CAS_PB_TAG_BASE + 14);
        public const int PB_BUSINESS_STATE				            = (CAS_PB_TAG_BASE + 15);
        public const int PB_BUSINESS_ZIP				            = (CAS_PB_TAG_BASE + 16);
        public const int PB_EMAIL_ADDRESS					        = (CAS_PB_TAG_BASE + 17);
        /// <summary>
        /// PB_UNIQUE_ID is 3346, with the home and business country fields at 3347 and 3348.
        /// </summary>
        public const int PB_UNIQUE_ID					            = (CAS_PB_TAG_BASE + 18);
        public const int PB_HOME_COUNTRY					        = (CAS_PB_TAG_BASE + 19);
        public const int PB_BUSINESS_COUNTRY				        = (CAS_PB_TAG_BASE + 20);
        /// <summary>
        /// PB_MOBILE_PHONE_ is 3349, the last field tag. No constant here uses offsets 22 to 29
        /// (3350 to 3357) before the update tags start at 3358.
        /// </summary>
        public const int PB_MOBILE_PHONE_					        = (CAS_PB_TAG_BASE + 21);

        // Update tags

        public const int PB_ADD_ENTRY_FUNCTION				        = CAS_PB_TAG_BASE + 30;
        /// <summary>
        /// PB_ADD_ENTRY_RESULT is 3359, after PB_ADD_ENTRY_FUNCTION at 3358. These expressions lack
        /// the parentheses used elsewhere, but with only one addition the value is the same.
        /// </summary>
        public const int PB_ADD_ENTRY_RESULT				        = CAS_PB_TAG_BASE + 31;
        public const int PB_DELETE_ENTRY_FUNCTION			        = CAS_PB_TAG_BASE + 32;
        public const int PB_DELETE_ENTRY_RESULT				        = CAS_PB_TAG_BASE + 33;
        public const int PB_MODIFY_ENTRY_FUNCTION			        = CAS_PB_TAG_BASE + 34;
        public const int PB_MODIFY_ENTRY_RESULT				        = CAS_PB_TAG_BASE + 35;
        /// <summary>
        /// PB_GET_ENTRIES_INFO and PB_ENTRIES_INFO are 3364 and 3365.
        /// </summary>
        public const int PB_GET_ENTRIES_INFO				        = CAS_PB_TAG_BASE + 36;
        public const int PB_ENTRIES_INFO					        = CAS_PB_TAG_BASE + 37;

        /// <summary>
        /// The phonebook group and membership pairs run from 3366 to 3375, each request followed by
        /// its reply.
        /// </summary>
        public const int PB_ADD_GROUP_FUNCTION				        = CAS_PB_TAG_BASE + 38;
        public const int PB_ADD_GROUP_RESULT				        = CAS_PB_TAG_BASE + 39;
        public const int PB_DELETE_GROUP_FUNCTION			        = CAS_PB_TAG_BASE + 40;
        public const int PB_DELETE_GROUP_RESULT				        = CAS_PB_TAG_BASE + 41;
        public const int PB_MODIFY_GROUP_FUNCTION			        = CAS_PB_TAG_BASE + 42;
        public const int PB_MODIFY_GROUP_RESULT				        = CAS_PB_TAG_BASE + 43;
        public const int PB_ADD_GROUP_MEMBER_FUNCTION			    = CAS_PB_TAG_BASE + 44;
        public const int PB_ADD_GROUP_MEMBER_RESULT			        = CAS_PB_TAG_BASE + 45;
        public const int PB_DELETE_GROUP_MEMBER_FUNCTION		    = CAS_PB_TAG_BASE + 46;
        public const int PB_DELETE_GROUP_MEMBER_RESULT		        = CAS_PB_TAG_BASE + 47;
    
        /// <summary>
        /// The group, group membership and entry membership info pairs are 3376 to 3381.
        /// </summary>
        public const int PB_GET_GROUPS_INFO					        = CAS_PB_TAG_BASE + 48;
        public const int PB_GROUPS_INFO						        = CAS_PB_TAG_BASE + 49;
        public const int PB_GET_GROUP_MEMBERSHIPS_INFO		        = CAS_PB_TAG_BASE + 50;
        public const int PB_GROUP_MEMBERSHIPS_INFO			        = CAS_PB_TAG_BASE + 51;
        public const int PB_GET_ENTRY_MEMBERSHIPS_INFO		        = CAS_PB_TAG_BASE + 52;
        public const int PB_ENTRY_MEMBERSHIPS_INFO			        = CAS_PB_TAG_BASE + 53;
        /// <summary>
        /// The import and export pairs are 3382 to 3385. 3385 is the highest phonebook value, below
        /// the validation base at 3584.
        /// </summary>
        public const int PB_IMPORT_FUNCTION				            = CAS_PB_TAG_BASE + 54;
        public const int PB_IMPORT_RESULT					        = CAS_PB_TAG_BASE + 55;
        public const int PB_EXPORT_FUNCTION				            = CAS_PB_TAG_BASE + 56;
        public const int PB_EXPORT_RESULT					        = CAS_PB_TAG_BASE + 57;

        // Validation Tags
        private const int CAS_VALIDATION_TAG_BASE				    = (CAS_PB_TAG_BASE + 256);

        // Validation methods and results
        public const int VALIDATION_RULE_LIST				        = CAS_VALIDATION_TAG_BASE + 0;
        /// <summary>
        /// The validation base is 3328 + 256 = 3584, so VALIDATION_RULE_LIST is 3584 and this tag
        /// is 3585.
        /// </summary>
        public const int VALIDATION_RULE_TYPE				        = CAS_VALIDATION_TAG_BASE + 1;
        public const int VALIDATION_RULE_NAME				        = CAS_VALIDATION_TAG_BASE + 2;
        public const int VALIDATION_MIN_LENGTH				        = CAS_VALIDATION_TAG_BASE + 3;
        public const int VALIDATION_MAX_LENGTH				        = CAS_VALIDATION_TAG_BASE + 4;
        public const int VALIDATION_TRIM_LEFT				        = CAS_VALIDATION_TAG_BASE + 5;
        public const int VALIDATION_TRIM_RIGHT				        = CAS_VALIDATION_TAG_BASE + 6;
        public const int VALIDATION_ADD_LEFT				        = CAS_VALIDATION_TAG_BASE + 7;
        public const int VALIDATION_ADD_RIGHT				        = CAS_VALIDATION_TAG_BASE + 8;
        public const int VALIDATION_STARTS_COUNT			        = CAS_VALIDATION_TAG_BASE + 9;
        public const int VALIDATION_STARTS_WITH				        = CAS_VALIDATION_TAG_BASE + 10;
        public const int VALIDATION_STARTS_COMMENT			        = CAS_VALIDATION_TAG_BASE + 11;
        public const int VALIDATION_ACTION_TYPE				        = CAS_VALIDATION_TAG_BASE + 12;
        public const int VALIDATION_ACTION_INPUT			        = CAS_VALIDATION_TAG_BASE + 13;
        public const int VALIDATION_ACTION_OUTPUT			        = CAS_VALIDATION_TAG_BASE + 14;
        public const int VALIDATION_ACTION_VERBOSE			        = CAS_VALIDATION_TAG_BASE + 15;
        /// <summary>
        /// The set rules, get rules and validate pairs are 3600 to 3605. Here the replies use the
        /// _RESULT suffix but the requests have no _FUNCTION suffix.
        /// </summary>
        public const int VALIDATION_SET_RULES				        = CAS_VALIDATION_TAG_BASE + 16;
        public const int VALIDATION_SET_RULES_RESULT		        = CAS_VALIDATION_TAG_BASE + 17;
        public const int VALIDATION_GET_RULES				        = CAS_VALIDATION_TAG_BASE + 18;
        public const int VALIDATION_GET_RULES_RESULT		        = CAS_VALIDATION_TAG_BASE + 19;
        public const int VALIDATION_VALIDATE				        = CAS_VALIDATION_TAG_BASE + 20;
        public const int VALIDATION_VALIDATE_RESULT			        = CAS_VALIDATION_TAG_BASE + 21;
        /// <summary>
        /// VALIDATION_UNIQUE_ID is 3606. The rule and list structure tags continue from it to
        /// VALIDATION_RULE_LIST_REF at 3615.
        /// </summary>
        public const int VALIDATION_UNIQUE_ID				        = CAS_VALIDATION_TAG_BASE + 22;
        public const int VALIDATION_COMPARISON_TYPE			        = CAS_VALIDATION_TAG_BASE + 23;
        public const int VALIDATION_RULE_SET				        = CAS_VALIDATION_TAG_BASE + 24;
        public const int VALIDATION_RULE_LIST_TYPE			        = CAS_VALIDATION_TAG_BASE + 25;
        public const int VALIDATION_RULE_LIST_NAME			        = CAS_VALIDATION_TAG_BASE + 26;
        public const int VALIDATION_RULE_POOL				        = CAS_VALIDATION_TAG_BASE + 27;
        public const int VALIDATION_RULE_REF				        = CAS_VALIDATION_TAG_BASE + 28;
        public const int VALIDATION_FLOW					        = CAS_VALIDATION_TAG_BASE + 29;
        public const int VALIDATION_RULE_LIST_POOL			        = CAS_VALIDATION_TAG_BASE + 30;
        public const int VALIDATION_RULE_LIST_REF			        = CAS_VALIDATION_TAG_BASE + 31;
        public const int VALIDATION_CONTAINS				        = CAS_VALIDATION_TAG_BASE + 32;
        /// <summary>
        /// VALIDATION_CALL is 3617, followed by the locate tags at 3618 and 3619 and the module and
        /// function tags from 3620.
        /// </summary>
        public const int VALIDATION_CALL					        = CAS_VALIDATION_TAG_BASE + 33;
        public const int VALIDATION_LOCATE_ARG				        = CAS_VALIDATION_TAG_BASE + 34;
        public const int VALIDATION_LOCATE					        = CAS_VALIDATION_TAG_BASE + 35;
        public const int VALIDATION_MODULE					        = CAS_VALIDATION_TAG_BASE + 36;
        public const int VALIDATION_FUNCTION				        = CAS_VALIDATION_TAG_BASE + 37;
        public const int VALIDATION_FUNCTION_DESC			        = CAS_VALIDATION_TAG_BASE + 38;
        public const int VALIDATION_FUNCTION_FLAGS			        = CAS_VALIDATION_TAG_BASE + 39;
        /// <summary>
        /// VALIDATION_FUNCTION_PTR is 3624 and VALIDATION_HMODULE 3625. These are int tag
        /// identifiers only, and the constants hold no pointer or handle themselves.
        /// </summary>
        public const int VALIDATION_FUNCTION_PTR			        = CAS_VALIDATION_TAG_BASE + 40;
        public const int VALIDATION_HMODULE					        = CAS_VALIDATION_TAG_BASE + 41;
        public const int VALIDATION_EXPRESSION				        = CAS_VALIDATION_TAG_BASE + 42;
        public const int VALIDATION_INT						        = CAS_VALIDATION_TAG_BASE + 43;
        public const int VALIDATION_STR						        = CAS_VALIDATION_TAG_BASE + 44;
        public const int VALIDATION_OPERATOR				        = CAS_VALIDATION_TAG_BASE + 45;
        public const int VALIDATION_ARG						        = CAS_VALIDATION_TAG_BASE + 46;
        /// <summary>
        /// VALIDATION_MIN_FOR_SEND is 3631 and VALIDATION_SPOOLER is 3632, the last validation tag.
        /// </summary>
        public const int VALIDATION_MIN_FOR_SEND			        = CAS_VALIDATION_TAG_BASE + 47;
        public const int VALIDATION_SPOOLER					        = CAS_VALIDATION_TAG_BASE + 48;

        // Browser Tags
        private const int CAS_BROWSER_TAGS_BASE				        = (CAS_VALIDATION_TAG_BASE + 0x000600);

        /// <summary>
        /// The browser base is 3584 + 0x600 = 3584 + 1536 = 5120, so PROCESSOR is 5120. This step
        /// is written in hex and is larger than the others, leaving 3633 to 5119 unused.
        /// </summary>
        public const int PROCESSOR					                = CAS_BROWSER_TAGS_BASE + 0;
        public const int HTML_TABLE					                = CAS_BROWSER_TAGS_BASE + 1;
        public const int TAGLIST					                = CAS_BROWSER_TAGS_BASE + 2;
        /// <summary>
        /// HTML is 5123 and TAG_NAME 5124. HTML_TABLE at 5121 and TAGLIST at 5122 come between
        /// PROCESSOR and these.
        /// </summary>
        public const int HTML						                = CAS_BROWSER_TAGS_BASE + 3;
        public const int TAG_NAME					                = CAS_BROWSER_TAGS_BASE + 4;

        // Mailbox Tags
        public const int GET_FOLDER_INFO				            = CAS_BROWSER_TAGS_BASE + 896;
        /// <summary>
        /// FOLDER_INFO is 6017, after GET_FOLDER_INFO at 5120 + 896 = 6016. The mailbox tags have
        /// no private base of their own and are offsets from the browser base, so moving that base
        /// moves them too.
        /// </summary>
        public const int FOLDER_INFO					            = CAS_BROWSER_TAGS_BASE + 897;
        public const int FOLDER_NAME					            = CAS_BROWSER_TAGS_BASE + 898;
        public const int NEW_FOLDER_NAME				            = CAS_BROWSER_TAGS_BASE + 899;
        public const int FOLDER_ID						            = CAS_BROWSER_TAGS_BASE + 900;
        public const int SYSTEM_FOLDER					            = CAS_BROWSER_TAGS_BASE + 901;
        public const int ENTRY_COUNT					            = CAS_BROWSER_TAGS_BASE + 902;
        /// <summary>
        /// CREATE_FOLDER, RENAME_FOLDER, DELETE_FOLDER and DELETE_ENTIRE_FOLDER are 6023 to 6026.
        /// </summary>
        public const int CREATE_FOLDER					            = CAS_BROWSER_TAGS_BASE + 903;
        public const int RENAME_FOLDER				                = CAS_BROWSER_TAGS_BASE + 904;
        public const int DELETE_FOLDER				                = CAS_BROWSER_TAGS_BASE + 905;
        public const int DELETE_ENTIRE_FOLDER			            = CAS_BROWSER_TAGS_BASE + 906;

        /// <summary>
        /// GET_FOLDER is 6027, HAS_BEEN_READ 6028, MOVE_SERVER_MESSAGE 6029 and DONT_DELETE_SOURCE
        /// 6030. MOVE_MESSAGE in the CasDrive block (560) is a different tag.
        /// </summary>
        public const int GET_FOLDER					                = CAS_BROWSER_TAGS_BASE + 907;
        public const int HAS_BEEN_READ				                = CAS_BROWSER_TAGS_BASE + 908;
        public const int MOVE_SERVER_MESSAGE				        = CAS_BROWSER_TAGS_BASE + 909;
        public const int DONT_DELETE_SOURCE				            = CAS_BROWSER_TAGS_BASE + 910;

        // Mailbox entry tags
        public const int GET_FOLDER_ENTRY				            = CAS_BROWSER_TAGS_BASE + 911;
        /// <summary>
        /// ENTIRE_ENTRY is 6032, after GET_FOLDER_ENTRY at 6031. PUT, DELETE and MOVE_FOLDER_ENTRY
        /// follow, ending at 6035, the highest value in the class.
        /// </summary>
        public const int ENTIRE_ENTRY					            = CAS_BROWSER_TAGS_BASE + 912;
        public const int PUT_FOLDER_ENTRY				            = CAS_BROWSER_TAGS_BASE + 913;
        public const int DELETE_FOLDER_ENTRY				        = CAS_BROWSER_TAGS_BASE + 914;
        public const int MOVE_FOLDER_ENTRY				            = CAS_BROWSER_TAGS_BASE + 915;



    }
}
