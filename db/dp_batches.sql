-- DP instruction batches (management/batch_cancel.aspx?DP=NSDL or CDSL): the batches, the
-- instructions (slips) they carry, their exported files, and the cancel and print procedures.

drop table if exists Trans_NsdlBatch cascade;
create table Trans_NsdlBatch (
    NsdlBatch_Number int primary key,
    NsdlBatch_DetailRecords int not null,
    NsdlBatch_UploadDateTime timestamp not null,
    NsdlBatch_Status int not null default 1,        -- 2: cancelled
    NsdlBatch_CancelReason varchar(200),
    NsdlBatch_CancelUser varchar(20),
    NsdlBatch_CancelDateTime timestamp
);

drop table if exists Trans_CdslBatch cascade;
create table Trans_CdslBatch (
    CdslBatch_Number int primary key,
    CdslBatch_DetailRecords int not null,
    CdslBatch_UploadDateTime timestamp not null,
    CdslBatch_Status int not null default 1,        -- 2: cancelled
    CdslBatch_CancelReason varchar(200),
    CdslBatch_CancelUser varchar(20),
    CdslBatch_CancelDateTime timestamp
);

-- Instructions entered offline; a batch takes them (BatchNumber), a cancelled batch frees them.
drop table if exists Trans_nsdlOffline cascade;
create table Trans_nsdlOffline (
    NsdlOffline_ID serial primary key,
    NsdlOffline_DPID varchar(8) not null,
    NsdlOffline_ClientID varchar(8) not null,
    NsdlOffline_SlipNumber varchar(20) not null,
    NsdlOffline_ISIN varchar(12) not null,
    NsdlOffline_Quantity numeric(18,3) not null,
    NsdlOffline_ExecutionDate timestamp,
    NsdlOffline_BatchNumber int,
    NsdlOffline_VerifiedBy varchar(20),
    NsdlOffline_VerifyDateTime timestamp,
    NsdlOffline_Rejected int not null default 0,
    NsdlOffline_RejectUser varchar(20),
    NsdlOffline_RejectDateTime timestamp,
    NsdlOffline_RejectReason varchar(200)
);

drop table if exists Trans_CdslOffline cascade;
create table Trans_CdslOffline (
    CdslOffline_ID serial primary key,
    CdslOffline_DPID varchar(8) not null,
    CdslOffline_BenAccountNumber varchar(8) not null,
    CdslOffline_SlipNumber varchar(20) not null,
    CdslOffline_ISIN varchar(12) not null,
    CdslOffline_Quantity numeric(18,3) not null,
    CdslOffline_ExecutionDate timestamp,
    CdslOffline_BatchNumber int
);

-- Files the site wrote, by path under the site root.
drop table if exists Trans_ExportFiles cascade;
create table Trans_ExportFiles (
    ExportFiles_ID serial primary key,
    ExportFiles_Type varchar(30) not null,          -- 'DP Batch'
    ExportFiles_Segment int not null,               -- tbl_master_companyExchange.exch_internalId
    ExportFiles_BatchNumber int,
    ExportFiles_Path varchar(300) not null
);

-- Cancels the batches of the quoted, comma-joined list ('1001','1002') and frees their instructions.
create or replace function batch_regenerate(batchno varchar, dp varchar, reason varchar, "user" varchar)
returns table (rows_affected int) as $$
declare
    numbers int[] := string_to_array(replace(batchno, '''', ''), ',')::int[];
    n int;
begin
    if dp = 'NSDL' then
        update Trans_NsdlBatch set NsdlBatch_Status = 2, NsdlBatch_CancelReason = reason,
               NsdlBatch_CancelUser = "user", NsdlBatch_CancelDateTime = now()
         where NsdlBatch_Number = any(numbers);
        get diagnostics n = row_count;
        update Trans_nsdlOffline set NsdlOffline_BatchNumber = null where NsdlOffline_BatchNumber = any(numbers);
    else
        update Trans_CdslBatch set CdslBatch_Status = 2, CdslBatch_CancelReason = reason,
               CdslBatch_CancelUser = "user", CdslBatch_CancelDateTime = now()
         where CdslBatch_Number = any(numbers);
        get diagnostics n = row_count;
        update Trans_CdslOffline set CdslOffline_BatchNumber = null where CdslOffline_BatchNumber = any(numbers);
    end if;
    return query select n;
end $$ language plpgsql;

-- The batch's instructions, one row each, for the batch print.
create or replace function Fetch_BatchPrinting_Data_NSDL_CDSL(BatchNumber int, WhichDp varchar)
returns table (Batch int, SlipNumber varchar, DPID varchar, ClientID varchar, ClientName varchar,
               ISIN varchar, Quantity numeric, ExecutionDate varchar) as $$
    select o.NsdlOffline_BatchNumber, o.NsdlOffline_SlipNumber, o.NsdlOffline_DPID, o.NsdlOffline_ClientID,
           c.NsdlClients_BenFirstHolderName, o.NsdlOffline_ISIN, o.NsdlOffline_Quantity,
           to_char(o.NsdlOffline_ExecutionDate, 'DD-MM-YYYY')::varchar
      from Trans_nsdlOffline o
      left join Master_NsdlClients c on c.NsdlClients_DPID = o.NsdlOffline_DPID and c.NsdlClients_BenAccountID = o.NsdlOffline_ClientID
     where WhichDp = 'NSDL' and o.NsdlOffline_BatchNumber = BatchNumber
    union all
    select o.CdslOffline_BatchNumber, o.CdslOffline_SlipNumber, o.CdslOffline_DPID, o.CdslOffline_BenAccountNumber,
           c.CdslClients_FirstHolderName, o.CdslOffline_ISIN, o.CdslOffline_Quantity,
           to_char(o.CdslOffline_ExecutionDate, 'DD-MM-YYYY')::varchar
      from Trans_CdslOffline o
      left join Master_CDSLClients c on c.CDSLClients_DPID = o.CdslOffline_DPID and c.CdslClients_BenAccountNumber = o.CdslOffline_BenAccountNumber
     where WhichDp <> 'NSDL' and o.CdslOffline_BatchNumber = BatchNumber
     order by 2
$$ language sql;

-- Seed: batches uploaded on two dates for each DP, their instructions and exported files.
insert into Trans_NsdlBatch (NsdlBatch_Number, NsdlBatch_DetailRecords, NsdlBatch_UploadDateTime) values
    (1001, 2, '2026-12-10 10:15'), (1002, 1, '2026-12-10 15:40'), (1003, 1, '2026-12-11 11:05');
insert into Trans_CdslBatch (CdslBatch_Number, CdslBatch_DetailRecords, CdslBatch_UploadDateTime) values
    (2001, 2, '2026-12-10 10:20'), (2002, 1, '2026-12-11 12:30');

insert into Trans_nsdlOffline (NsdlOffline_DPID, NsdlOffline_ClientID, NsdlOffline_SlipNumber, NsdlOffline_ISIN,
    NsdlOffline_Quantity, NsdlOffline_ExecutionDate, NsdlOffline_BatchNumber) values
    ('IN300999', '10000001', 'NS0001', 'INE002A01018', 100, '2026-12-10', 1001),
    ('IN300999', '10000002', 'NS0002', 'INE009A01021', 50, '2026-12-10', 1001),
    ('IN300999', '10000002', 'NS0003', 'INE467B01029', 25, '2026-12-10', 1002),
    ('IN300999', '10000001', 'NS0004', 'INE009A01021', 10, '2026-12-11', 1003);
insert into Trans_CdslOffline (CdslOffline_DPID, CdslOffline_BenAccountNumber, CdslOffline_SlipNumber, CdslOffline_ISIN,
    CdslOffline_Quantity, CdslOffline_ExecutionDate, CdslOffline_BatchNumber) values
    ('12088800', '00000001', 'CD0001', 'INE002A01018', 200, '2026-12-10', 2001),
    ('12088800', '00000002', 'CD0002', 'INE467B01029', 40, '2026-12-10', 2001),
    ('12088800', '00000001', 'CD0003', 'INE009A01021', 15, '2026-12-11', 2002);

insert into Trans_ExportFiles (ExportFiles_Type, ExportFiles_Segment, ExportFiles_BatchNumber, ExportFiles_Path) values
    ('DP Batch', 19, 1001, 'ExportFiles/DPBatch/NSDL_1001.txt'),
    ('DP Batch', 20, 2001, 'ExportFiles/DPBatch/CDSL_2001.txt');
