-- The tables that several pages and the sign-in share. Each page job's own tables stand with its
-- procedures in db/<page>.sql. Names are unquoted, so PostgreSQL folds them to lower case and the
-- code's T-SQL finds them in any case.

create table tbl_master_company (
    cmp_id serial primary key,
    cmp_internalId varchar(10) not null unique,
    cmp_Name varchar(200) not null,
    cmp_ExpireDate timestamp             -- the licence expiry the sign-in reads
);

create table tbl_master_Exchange (
    exh_cntId int primary key,
    exh_shortName varchar(20) not null
);

create table tbl_master_segment (
    seg_id int primary key,
    seg_name varchar(50) not null,          -- NSE-CM, BSE-CM, NSDL, CDSL, ...
    seg_ExchangeSegmentID int               -- the exchange segment: 1 NSE-CM, 4 BSE-CM, ...
);

-- A company's membership of an exchange segment or a depository.
create table tbl_master_companyExchange (
    exch_internalId int primary key,
    exch_compId varchar(10) not null,
    exch_exchId int,                        -- tbl_master_Exchange; null for a depository
    exch_segmentId varchar(10),             -- CM, FO, ...
    exch_membershipType varchar(50),        -- the segment's name (NSE-CM, NSDL, CDSL)
    exch_TMCode varchar(20)                 -- trading member code, or the DP id (IN... NSDL, 8 digits CDSL)
);

create table tbl_master_user (
    user_id serial primary key,
    user_name varchar(100) not null,
    user_loginId varchar(50) not null unique,
    user_password varchar(100) not null,
    User_EntryProfile char(1) not null default 'F',
    user_lastsegement int                   -- the segment worked in last
);

-- A user's last company, financial year and settlement in each of their segments.
create table tbl_trans_LastSegment (
    ls_userId int not null,
    ls_lastSegment int not null,
    ls_lastCompany varchar(10) not null,
    ls_lastFinYear varchar(10),
    ls_lastSettlementNo varchar(7),
    ls_lastSettlementType char(1),
    primary key (ls_userId, ls_lastSegment)
);

create table Master_Settlements (
    Settlements_ID serial primary key,
    Settlements_Number varchar(7) not null,
    Settlements_TypeSuffix char(1) not null,
    Settlements_ExchangeSegmentID int not null,
    Settlements_StartDateTime timestamp,
    Settlements_FundsPayin timestamp,
    Settlements_EndDateTime timestamp
);

create table Config_globalSettings (
    GlobalSettings_Name varchar(50) not null,
    GlobalSettings_segmentID varchar(20),   -- null: every segment
    GlobalSettings_Value varchar(100)
);

create table tbl_master_country (cou_id int primary key, cou_country varchar(100) not null);
create table tbl_master_state (id int primary key, state varchar(100) not null, countryId int not null);
create table tbl_master_city (city_id int primary key, city_name varchar(100) not null, state_id int not null);
create table tbl_master_familyrelationship (fam_id int primary key, fam_familyRelationship varchar(50) not null);
create table tbl_master_legalstatus (lgl_id int primary key, lgl_legalStatus varchar(50) not null);
create table master_currency (
    Currency_ID int primary key,
    Currency_Name varchar(50) not null,
    Currency_AlphaCode varchar(5) not null
);

-- Contacts: clients and other parties.
create table tbl_master_contact (
    cnt_id serial primary key,
    cnt_internalId varchar(10) not null unique,
    cnt_firstName varchar(100) not null,
    cnt_UCC varchar(20),                    -- unique client code
    cnt_contactType varchar(20),            -- Client, Investor, Fund Manager, ...
    cnt_legalStatus int,
    cnt_branchId int,
    cnt_RegistrationDate timestamp,
    cnt_email varchar(100),
    cnt_PAN varchar(10)
);

-- A client's registration in a company's exchange segment.
create table tbl_master_contactExchange (
    crg_cntId varchar(10) not null,
    crg_company varchar(10) not null,
    crg_exchange varchar(50) not null,      -- the segment's name (NSE-CM, ...)
    crg_tcode varchar(20),                  -- the client's code on the exchange
    crg_regisDate timestamp
);

-- The products (scrips and contracts) the trades name.
create table Master_Products (
    Products_ID serial primary key,
    Products_Symbol varchar(50) not null,
    Products_Series varchar(10),
    Products_ISIN varchar(12)
);

create table trans_CustomerTrades (
    CustomerTrades_ID serial primary key,
    CustomerTrades_CompanyID varchar(10) not null,
    CustomerTrades_ExchangeSegment int not null,
    CustomerTrades_SettlementNumber varchar(7),
    CustomerTrades_SettlementType char(1),
    CustomerTrades_TradeDate timestamp not null,
    CustomerTrades_TradeNumber varchar(30),
    CustomerTrades_CustomerID varchar(10) not null,   -- tbl_master_contact
    CustomerTrades_ProductID int not null,            -- Master_Products
    CustomerTrades_TradeCategory varchar(20),
    CustomerTrades_BuySell char(1) not null,
    CustomerTrades_Quantity numeric(18,4) not null,
    CustomerTrades_Price numeric(18,4) not null,
    CustomerTrades_IsLocked boolean,
    CustomerTrades_Source varchar(20),
    CustomerTrades_IsOpening boolean not null default false,
    CustomerTrades_CreateUser int,
    CustomerTrades_CreateDateTime timestamp default now()
);

-- Depository clients.
create table Master_NsdlClients (
    NsdlClients_DPID varchar(8) not null,
    NsdlClients_BenAccountID varchar(8) not null,
    NsdlClients_BenFirstHolderName varchar(100),
    NsdlClients_BenSecondHolderName varchar(100),
    NsdlClients_BenThirdHolderName varchar(100),
    NsdlClients_BranchID int,
    NsdlClients_BSDA char(1) default 'N',
    primary key (NsdlClients_DPID, NsdlClients_BenAccountID)
);

create table Master_CDSLClients (
    CDSLClients_DPID varchar(8) not null,
    CdslClients_BenAccountNumber varchar(8) not null,
    cdslclients_boid varchar(16) not null,
    CdslClients_FirstHolderName varchar(100),
    CdslClients_SecondHolderName varchar(100),
    CdslClients_ThirdHolderName varchar(100),
    CdslClients_BranchID int,
    cdslClients_Exchangeid varchar(20),
    CdslClients_BSDA char(1) default 'N',
    primary key (CDSLClients_DPID, CdslClients_BenAccountNumber)
);

-- NSDL business partners (clearing corporations among them) and the market types of each.
create table master_nsdlbplist (
    nsdlbplist_bpid varchar(8) not null,
    nsdlbplist_bpname varchar(100),
    nsdlbplist_associatedccid varchar(8),
    NsdlBPList_BPRole int
);

create table Master_NsdlMarketTypes (
    NsdlMarketType_CCID varchar(8) not null,
    NsdlMarketType_dpmcode varchar(5) not null,
    NsdlMarketType_Description varchar(50) not null
);

-- The ledger the balances are read from.
create table Trans_AccountsLedger (
    AccountsLedger_ID serial primary key,
    AccountsLedger_MainAccountID varchar(20) not null,
    AccountsLedger_SubAccountID varchar(20) not null,
    AccountsLedger_TransactionDate timestamp not null,
    AccountsLedger_AmountDr numeric(18,2) not null default 0,
    AccountsLedger_AmountCr numeric(18,2) not null default 0,
    AccountsLedger_ExchangeSegmentID varchar(20) not null,
    AccountsLedger_CompanyID varchar(10) not null
);

-- The value of a global setting for a segment (its own row first, else the row for every segment).
create function GetGlobalSettingsValue(segment varchar, name varchar) returns int as $$
    select coalesce((select GlobalSettings_Value::int from Config_globalSettings
                     where GlobalSettings_Name = name
                       and (GlobalSettings_segmentID = segment or GlobalSettings_segmentID is null)
                     order by GlobalSettings_segmentID nulls last limit 1), 0)
$$ language sql;
