-- Schema of the system's database: the tables, sequences and keys of the maps under Maps/ and the
-- SQL functions the code calls. DBRestore.Restore runs it on a new, empty database. Of the setting rows
-- of ad_config it holds only db_version, which UpdateDb reads; ConfigList.CheckAndUpdate writes the rest.

create sequence public.ad_share_template_id_seq;
create sequence public.ad_administrator_id_seq;
create sequence public.au_unassigned_card_id_seq;
create sequence public.ad_auth_tool_id_seq;
create sequence public.ad_automatic_report_id_seq;
create sequence public.ad_config_id_seq;
create sequence public.ad_device_id_seq;
create sequence public.ad_device_notification_id_seq;
create sequence public.ad_error_id_seq;
create sequence public.ad_job_id_seq;
create sequence public.ad_job_result_id_seq;
create sequence public.ad_parameter_id_seq;
create sequence public.ad_device_ph_id_seq;
create sequence public.ad_position_id_seq;
create sequence public.ad_project_id_seq;
create sequence public.ad_rule_id_seq;
create sequence public.ad_share_template_user_group_id_seq;
create sequence public.ad_supply_history_id_seq;
create sequence public.ad_supply_id_seq;
create sequence public.ad_supply_param_id_seq;
create sequence public.ad_template_id_seq;
create sequence public.ad_user_alias_id_seq;
create sequence public.ad_user_device_group_id_seq;
create sequence public.ad_user_group_id_seq;
create sequence public.ad_user_id_seq;
create sequence public.au_printer_session_id_seq;
create sequence public.fw_direct_id_seq;
create sequence public.fw_encrypt_id_seq;
create sequence public.fw_file_id_seq;
create sequence public.rp_billing_id_seq;
create sequence public.rp_price_list_id_seq;
create sequence public.rp_status_id_seq;

create table public.ad_template (
    id int4 not null,
    mrc boolean default true not null,
    side varchar(255) default 'ONE_SIDED' not null,
    color varchar(255) default 'BLACK_AND_WHITE' not null,
    size varchar(255) default 'AUTO' not null,
    orientation varchar(255) default 'PORTRAIT' not null,
    resolution varchar(255) default 'RES_300X300' not null,
    file_format varchar(20) default 'PDF' not null,
    exposure boolean default false not null,
    primary key (id)
);

create table public.ad_share_template (
    id int4 not null,
    content varchar,
    description varchar,
    filepath varchar(300) default '{user_homedir}' not null,
    name varchar(120) not null,
    smb_type smallint default 0 not null,
    smb_login varchar(50),
    template_type smallint default 0 not null,
    smb_pass varchar(50),
    path varchar(300),
    filename varchar(100) default 'DOC' not null,
    id_template int4,
    type int4 default 0 not null,
    active int2 default 1 not null,
    override int2 default 0 not null,
    sourcepath varchar,
    primary key (id)
);

create table public.ad_parameter (
    id int4 not null,
    name varchar,
    value varchar,
    type int4 not null,
    primary key (id)
);

-- Many-to-many link of AdShareTemplate.AdParameters.
create table public.ad_share_template_parameter (
    id_share_template int4 not null,
    id_parameter int4 not null
);

create table public.ad_position (
    id int4 not null,
    name varchar,
    position int4,
    type int4,
    id_share_template int4 not null,
    primary key (id)
);

create table public.ad_user_group (
    id int4 not null,
    name varchar not null,
    description varchar,
    active boolean not null,
    primary key (id)
);

-- Mapped twice: as the entity AdShareTemplateUserGroup and as the link of the many-to-many bags
-- AdShareTemplate.AdUserGroup / AdUserGroup.ShareTemplate, whose inserts give no id.
create table public.ad_share_template_user_group (
    id int4 default nextval('public.ad_share_template_user_group_id_seq') not null,
    id_user_group int4 not null,
    id_share_template int4 not null,
    primary key (id)
);

create table public.ad_user (
    id int4 not null,
    id_user_group int4 not null,
    smb_pass varchar,
    pin varchar,
    smb_status int2 not null,
    email varchar,
    firstname varchar default 'unknown' not null,
    lastname varchar default 'unknown' not null,
    login varchar not null,
    ldap_status int2 not null,
    smb_login varchar,
    smb_homedir varchar,
    active boolean not null,
    card varchar,
    param1 varchar,
    role int2,
    password varchar,
    token varchar,
    token_expire timestamp,
    last_login_time timestamp,
    language varchar(2) default 'pl' not null,
    primary key (id)
);

create table public.ad_user_alias (
    id int4 not null,
    login varchar not null,
    id_ad_user int4,
    primary key (id)
);

create table public.ad_administrator (
    id int4 not null,
    email varchar not null,
    lastname varchar,
    firstname varchar,
    login varchar not null,
    password varchar not null,
    create_date timestamp not null,
    last_login_time timestamp not null,
    password_expiry_date timestamp not null,
    active int2 not null,
    pagination int4 not null,
    role int2 not null,
    id_user int4,
    primary key (id)
);

create table public.ad_device_group (
    id int4 not null,
    description varchar,
    name varchar not null,
    active int2 not null,
    primary key (id)
);

create table public.ad_user_device_group (
    id int4 not null,
    id_user_group int4 not null,
    id_device_group int4 not null,
    primary key (id)
);

create table public.rp_price_list (
    id int4 not null,
    a4bw decimal(19,5),
    a4c decimal(19,5),
    a3bw decimal(19,5),
    a3c decimal(19,5),
    pa4 decimal(19,5),
    pa3 decimal(19,5),
    da3bw decimal(19,5),
    da3c decimal(19,5),
    scan decimal(19,5),
    fax decimal(19,5),
    create_date timestamp,
    primary key (id)
);

create table public.ad_device_ph (
    id int4 not null,
    sn varchar not null unique,
    model varchar not null,
    creation_date timestamp not null,
    last_communication_date timestamp not null,
    primary key (id)
);

create table public.ad_device (
    id int4 not null,
    description varchar,
    id_device_group int4 not null,
    serial varchar,
    login varchar not null,
    id_template int4 not null,
    password varchar not null,
    name varchar,
    active int2 not null,
    ip_address varchar not null,
    id_price_list int4,
    type int2 default 1 not null,
    ssl_support int2 default 1,
    snmp_get varchar(30),
    snmp_set varchar,
    function varchar,
    services varchar,
    snmp_error varchar,
    token varchar,
    sequence int4,
    auth_type int2 not null,
    id_device_ph int4,
    limit_type int2,
    primary key (id)
);

-- Many-to-many link of AdDevice.CurrentUser.
create table public.ad_login (
    id_device int4 not null,
    id_user int4 not null
);

create table public.ad_auth_tool (
    id int4 not null,
    id_user int4,
    create_date timestamp with time zone default now() not null,
    value varchar,
    type int2 not null,
    primary key (id)
);

create table public.ad_auth_history (
    id int4 not null,
    id_auth_tool int4,
    swipe_date timestamp,
    card varchar,
    id_device int4,
    status int4 not null,
    id_user int4,
    primary key (id)
);

create table public.ad_automatic_report (
    id int4 not null,
    name varchar(100),
    report_data varchar,
    type int4 default 0 not null,
    destination int4 default 0 not null,
    id_user int4,
    last_send_date timestamp,
    primary key (id)
);

create table public.ad_automatic_report_user (
    id_automatic_report int4 not null,
    id_user int4 not null
);

create table public.ad_config (
    id int4 not null,
    value varchar not null,
    value_default varchar,
    name varchar not null,
    label varchar not null,
    readonly boolean not null,
    visible boolean not null,
    description varchar not null,
    type int4 not null,
    position int2,
    additional_setting varchar,
    primary key (id)
);

insert into public.ad_config (id, value, value_default, name, label, readonly, visible, description, type, position, additional_setting)
values (nextval('public.ad_config_id_seq'), '1.28', '1.28', 'db_version', 'Database version', true, true, 'The current version of the database', 0, 2, '');

create table public.ad_device_notification (
    id int4 not null,
    name varchar not null,
    counter int2 not null,
    counter_day int2 not null,
    counter_format int2 not null,
    supply int2 not null,
    supply_level varchar,
    tray int2 not null,
    error int2 not null,
    type int2 not null,
    last_send_date timestamp,
    primary key (id)
);

create table public.ad_device_notification_device_group (
    id_device_group int4 not null,
    id_device_notification int4 not null
);

create table public.ad_device_notification_user (
    id_device_notification int4 not null,
    id_user int4 not null
);

create table public.ad_error (
    id int4 not null,
    type int2,
    subtype int2,
    link int4,
    status int2,
    details varchar,
    date timestamp,
    update_date timestamp,
    primary key (id)
);

create table public.ad_job (
    id int4 not null,
    formats varchar,
    state int4 default 0 not null,
    file varchar,
    id_user int4,
    date timestamp not null,
    id_device int4,
    convert_files varchar,
    basename varchar,
    information varchar,
    type int4 default 0 not null,
    id_ad_share_template int4 not null,
    deleted int2,
    hash varchar,
    input varchar,
    primary key (id)
);

create table public.ad_job_result (
    id int4 not null,
    create_date timestamp not null,
    state int4 default 0 not null,
    doc_path varchar,
    data_path varchar,
    data varchar,
    document_definition varchar,
    id_job int4,
    primary key (id)
);

create table public.ad_module (
    id int4 not null,
    name varchar not null,
    number int4 not null,
    expiry_date timestamp not null,
    primary key (id)
);

create table public.ad_project (
    id int4 not null,
    name varchar,
    value varchar,
    active int2,
    primary key (id)
);

create table public.ad_rule (
    id int4 not null,
    name varchar(200) not null,
    type int4 default 0 not null,
    subtype int4,
    position int4 default 0 not null,
    object varchar(20),
    active int2 default 1,
    select_all int2 default 0 not null,
    period varchar(16),
    filename varchar(255),
    primary key (id)
);

-- Links of a rule to the users, user groups, devices and device groups it applies to.
create table public.ad_rule_user (
    id_rule int4 not null,
    id_user int4 not null
);

create table public.ad_rule_user_group (
    id_rule int4 not null,
    id_user_group int4 not null
);

create table public.ad_rule_device (
    id_rule int4 not null,
    id_device int4 not null
);

create table public.ad_rule_device_group (
    id_rule int4 not null,
    id_device_group int4 not null
);

create table public.ad_supply_history (
    id int4 not null,
    information varchar,
    type int2 default 0 not null,
    date timestamp not null,
    id_device int4 not null,
    primary key (id)
);

create table public.ad_supply (
    id int4 not null,
    bw int4,
    bwa3 int4,
    color int4,
    colora3 int4,
    status_supply int2 default 0 not null,
    status_tray int2 default 0 not null,
    status_error int2 default 0 not null,
    date timestamp not null,
    id_device int4,
    id_device_ph int4,
    primary key (id)
);

create table public.ad_supply_param (
    id int4 not null,
    name varchar,
    current int4 default 0,
    maximal int4 default 0,
    old_current int4 default 0,
    old_maximal int4 default 0,
    type int2 default 0 not null,
    information varchar,
    id_supply int4 not null,
    primary key (id)
);

create table public.au_printer_session (
    id int4 not null,
    session_id varchar,
    device_id int4,
    user_id int4,
    auth_id int4,
    state int4,
    login_time timestamp,
    primary key (id)
);

create table public.fw_direct (
    id int4 not null,
    id_device int4 not null,
    delete boolean not null,
    name varchar,
    primary key (id)
);

create table public.fw_encrypt (
    id int4 not null,
    block int4,
    hash varchar,
    primary key (id)
);

create table public.fw_file (
    id int4 not null,
    path varchar not null,
    name varchar not null,
    user_id int4 not null,
    date timestamp not null,
    type int4 not null,
    path_image varchar,
    copies int4 default -1,
    active int4 default 1,
    language varchar(5),
    last_status int2,
    color varchar default 'Unknown',
    duplex varchar default 'Unknown',
    media_size varchar default 'DefaultPapersize',
    page int4 default 0 not null,
    report_diff int4,
    id_fw_encrypt int4,
    id_project int4,
    primary key (id)
);

create table public.rp_billing (
    id int4 not null,
    id_device int4 not null,
    id_user int4,
    type int4 default 0 not null,
    dornenia_information text,
    data timestamp with time zone default now() not null,
    id_device_group int4,
    id_user_group int4,
    a4bw int4 default 0,
    a4c int4 default 0,
    a3bw int4 default 0,
    a3c int4 default 0,
    da3bw int4 default 0,
    da3c int4 default 0,
    ka3 int4 default 0,
    ka4 int4 default 0,
    id_price_list int4,
    file_name varchar,
    id_project int4,
    devuid varchar,
    save_date timestamp with time zone default now() not null,
    primary key (id)
);

create table public.rp_status (
    id int4 not null,
    id_fw_file int4,
    create_date timestamp with time zone,
    description varchar,
    type int2 not null,
    linked_id int4,
    primary key (id)
);

alter table public.ad_share_template add foreign key (id_template) references public.ad_template;
alter table public.ad_share_template_parameter add foreign key (id_parameter) references public.ad_parameter;
alter table public.ad_share_template_parameter add foreign key (id_share_template) references public.ad_share_template;
alter table public.ad_position add foreign key (id_share_template) references public.ad_share_template;
alter table public.ad_share_template_user_group add foreign key (id_user_group) references public.ad_user_group;
alter table public.ad_share_template_user_group add foreign key (id_share_template) references public.ad_share_template;
alter table public.ad_user add foreign key (id_user_group) references public.ad_user_group;
alter table public.ad_user_alias add foreign key (id_ad_user) references public.ad_user;
alter table public.ad_administrator add foreign key (id_user) references public.ad_user;
alter table public.ad_user_device_group add foreign key (id_device_group) references public.ad_device_group;
alter table public.ad_user_device_group add foreign key (id_user_group) references public.ad_user_group;
alter table public.ad_device add foreign key (id_device_group) references public.ad_device_group;
alter table public.ad_device add foreign key (id_template) references public.ad_template;
alter table public.ad_device add foreign key (id_price_list) references public.rp_price_list;
alter table public.ad_device add foreign key (id_device_ph) references public.ad_device_ph;
alter table public.ad_login add foreign key (id_user) references public.ad_user;
alter table public.ad_login add foreign key (id_device) references public.ad_device;
alter table public.ad_auth_tool add foreign key (id_user) references public.ad_user;
alter table public.ad_auth_history add foreign key (id_auth_tool) references public.ad_auth_tool;
alter table public.ad_auth_history add foreign key (id_device) references public.ad_device;
alter table public.ad_auth_history add foreign key (id_user) references public.ad_user;
alter table public.ad_automatic_report_user add foreign key (id_user) references public.ad_user;
alter table public.ad_automatic_report_user add foreign key (id_automatic_report) references public.ad_automatic_report;
alter table public.ad_device_notification_device_group add foreign key (id_device_notification) references public.ad_device_notification;
alter table public.ad_device_notification_device_group add foreign key (id_device_group) references public.ad_device_group;
alter table public.ad_device_notification_user add foreign key (id_user) references public.ad_user;
alter table public.ad_device_notification_user add foreign key (id_device_notification) references public.ad_device_notification;
alter table public.ad_job add foreign key (id_device) references public.ad_device;
alter table public.ad_job add foreign key (id_user) references public.ad_user;
alter table public.ad_job add foreign key (id_ad_share_template) references public.ad_share_template;
alter table public.ad_job_result add foreign key (id_job) references public.ad_job;
alter table public.ad_rule_user add foreign key (id_rule) references public.ad_rule;
alter table public.ad_rule_user add foreign key (id_user) references public.ad_user;
alter table public.ad_rule_user_group add foreign key (id_rule) references public.ad_rule;
alter table public.ad_rule_user_group add foreign key (id_user_group) references public.ad_user_group;
alter table public.ad_rule_device add foreign key (id_rule) references public.ad_rule;
alter table public.ad_rule_device add foreign key (id_device) references public.ad_device;
alter table public.ad_rule_device_group add foreign key (id_rule) references public.ad_rule;
alter table public.ad_rule_device_group add foreign key (id_device_group) references public.ad_device_group;
alter table public.ad_supply_history add foreign key (id_device) references public.ad_device;
alter table public.ad_supply add foreign key (id_device) references public.ad_device;
alter table public.ad_supply add foreign key (id_device_ph) references public.ad_device_ph;
alter table public.ad_supply_param add foreign key (id_supply) references public.ad_supply;
alter table public.fw_direct add foreign key (id_device) references public.ad_device;
alter table public.fw_file add foreign key (user_id) references public.ad_user;
alter table public.fw_file add foreign key (id_fw_encrypt) references public.fw_encrypt;
alter table public.fw_file add foreign key (id_project) references public.ad_project;
alter table public.rp_billing add foreign key (id_price_list) references public.rp_price_list;
alter table public.rp_billing add foreign key (id_device) references public.ad_device;
alter table public.rp_billing add foreign key (id_device_group) references public.ad_device_group;
alter table public.rp_billing add foreign key (id_user) references public.ad_user;
alter table public.rp_billing add foreign key (id_user_group) references public.ad_user_group;
alter table public.rp_billing add foreign key (id_project) references public.ad_project;
alter table public.rp_status add foreign key (id_fw_file) references public.fw_file;

-- AdConfig.Increment: adds one to the setting's value and returns the new value (text, as stored).
-- The row lock of the update gives concurrent callers distinct values.
create function public.increment_config_value(p_name text) returns varchar as $$
    update public.ad_config set value = (coalesce(nullif(trim(value), ''), '0')::int4 + 1)::varchar
    where name = p_name
    returning value;
$$ language sql;

-- AdRule.GetActiveRules: the active rules that apply to the user and the device, directly or
-- through their groups, or to everyone (select_all), in the order of their position.
create function public.getrules(p_user int4, p_device int4) returns setof public.ad_rule as $$
    select r.* from public.ad_rule r
    where r.active = 1 and (
        r.select_all = 1
        or exists (select 1 from public.ad_rule_user x where x.id_rule = r.id and x.id_user = p_user)
        or exists (select 1 from public.ad_rule_user_group x join public.ad_user u on u.id_user_group = x.id_user_group
                   where x.id_rule = r.id and u.id = p_user)
        or exists (select 1 from public.ad_rule_device x where x.id_rule = r.id and x.id_device = p_device)
        or exists (select 1 from public.ad_rule_device_group x join public.ad_device d on d.id_device_group = x.id_device_group
                   where x.id_rule = r.id and d.id = p_device))
    order by r.position, r.id;
$$ language sql stable;

-- RuleValidationHelper: the job counters of one user or device since the start of the current
-- period ('hour', 'day', 'week', 'month', 'quarter' or 'year'), for the job types listed in p_type
-- (text such as '1, 99'). One row, read by position: id, a4bw, a4c, a3bw, a3c, ka3, ka4.
create function public.job_counters(p_user int4, p_device int4, p_type text, p_period text)
returns table (a4bw int8, a4c int8, a3bw int8, a3c int8, ka3 int8, ka4 int8) as $$
    select coalesce(sum(b.a4bw), 0), coalesce(sum(b.a4c), 0), coalesce(sum(b.a3bw), 0),
           coalesce(sum(b.a3c), 0), coalesce(sum(b.ka3), 0), coalesce(sum(b.ka4), 0)
    from public.rp_billing b
    where (p_user is null or b.id_user = p_user)
      and (p_device is null or b.id_device = p_device)
      and b.type = any (string_to_array(replace(p_type, ' ', ''), ',')::int4[])
      and b.data >= date_trunc(p_period, now());
$$ language sql stable;

create function public.get_user_job_counters(p_user int4, p_type text, p_period text)
returns table (id int4, a4bw int8, a4c int8, a3bw int8, a3c int8, ka3 int8, ka4 int8) as $$
    select p_user, * from public.job_counters(p_user, null, p_type, p_period);
$$ language sql stable;

create function public.get_device_job_counters(p_device int4, p_type text, p_period text)
returns table (id int4, a4bw int8, a4c int8, a3bw int8, a3c int8, ka3 int8, ka4 int8) as $$
    select p_device, * from public.job_counters(null, p_device, p_type, p_period);
$$ language sql stable;

-- RuleValidationHelper: what the user's or device's jobs cost since the start of the current period,
-- each billing row priced by its price list (or else its device's): pages by colour and size, sheets
-- by size, and scanned pages at the scan price. Read by position: a4bw, a4c, a3bw, a3c, pa3, pa4,
-- scan. No row when nothing was billed in the period (the callers then keep no price).
create function public.billing_costs(p_user int4, p_device int4, p_period text)
returns table (a4bw numeric, a4c numeric, a3bw numeric, a3c numeric, pa3 numeric, pa4 numeric, scan numeric) as $$
    select sum(case when b.type <> 3 then b.a4bw * coalesce(p.a4bw, 0) else 0 end),
           sum(case when b.type <> 3 then b.a4c * coalesce(p.a4c, 0) else 0 end),
           sum(case when b.type <> 3 then b.a3bw * coalesce(p.a3bw, 0) else 0 end),
           sum(case when b.type <> 3 then b.a3c * coalesce(p.a3c, 0) else 0 end),
           sum(case when b.type <> 3 then b.ka3 * coalesce(p.pa3, 0) else 0 end),
           sum(case when b.type <> 3 then b.ka4 * coalesce(p.pa4, 0) else 0 end),
           sum(case when b.type = 3 then (b.a4bw + b.a4c + b.a3bw + b.a3c) * coalesce(p.scan, 0) else 0 end)
    from public.rp_billing b
    join public.ad_device d on d.id = b.id_device
    left join public.rp_price_list p on p.id = coalesce(b.id_price_list, d.id_price_list)
    where (p_user is null or b.id_user = p_user)
      and (p_device is null or b.id_device = p_device)
      and b.data >= date_trunc(p_period, now())
    having count(*) > 0;
$$ language sql stable;

create function public.get_user_price_list(p_user int4, p_period text)
returns table (a4bw numeric, a4c numeric, a3bw numeric, a3c numeric, pa3 numeric, pa4 numeric, scan numeric) as $$
    select * from public.billing_costs(p_user, null, p_period);
$$ language sql stable;

create function public.get_device_price_list(p_device int4, p_period text)
returns table (a4bw numeric, a4c numeric, a3bw numeric, a3c numeric, pa3 numeric, pa4 numeric, scan numeric) as $$
    select * from public.billing_costs(null, p_device, p_period);
$$ language sql stable;
